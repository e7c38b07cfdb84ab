// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
    }
}
