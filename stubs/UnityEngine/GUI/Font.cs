// Stands in for the Unity engine (UnityEngine): see README.md.
using System.Collections.Generic;

namespace UnityEngine
{
    // A dynamic font keeps the characters requested of it, as the engine's glyph cache does; nothing is rasterised.
    public sealed class Font : Object
    {
        readonly List<CharacterInfo> m_Characters = new List<CharacterInfo>();

        public bool dynamic { get; set; } = true;
        public CharacterInfo[] characterInfo { get { return m_Characters.ToArray(); } set { m_Characters.Clear(); m_Characters.AddRange(value); } }

        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
            if (characters == null) return;
            for (int i = 0; i < characters.Length; i++)
            {
                int index = char.ConvertToUtf32(characters, i);
                if (char.IsHighSurrogate(characters[i])) i++;
                if (!m_Characters.Exists(c => c.index == index && c.size == size && c.style == style))
                    m_Characters.Add(new CharacterInfo { index = index, size = size, style = style });
            }
        }
        public void RequestCharactersInTexture(string characters, int size) { RequestCharactersInTexture(characters, size, FontStyle.Normal); }
    }
}
