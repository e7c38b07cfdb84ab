// Stands in for the Unity engine (UnityEngine): see README.md.
using System.Collections.Generic;

namespace UnityEngine
{
    // Keeps the values set on it; draws nothing.
    public class Material : Object
    {
        Dictionary<string, object> m_Values = new Dictionary<string, object>();
        Material m_ValuesOwner;

        // A copy made by Instantiate shares the values until it first sets one.
        Dictionary<string, object> values
        {
            get
            {
                if (!ReferenceEquals(m_ValuesOwner, this))
                {
                    m_Values = new Dictionary<string, object>(m_Values);
                    m_ValuesOwner = this;
                }
                return m_Values;
            }
        }

        public Material(Shader shader) { this.shader = shader; shaderKeywords = new string[0]; }
        // From a shader's source text: the shader takes the name the text gives it; nothing is compiled.
        public Material(string contents)
        {
            int start = contents.IndexOf('"') + 1, end = start > 0 ? contents.IndexOf('"', start) : -1;
            shader = new Shader { name = end > start ? contents.Substring(start, end - start) : "" };
            shaderKeywords = new string[0];
        }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            shaderKeywords = (string[])source.shaderKeywords.Clone();
            m_Values = source.m_Values;
        }

        public Shader shader { get; set; }
        public string[] shaderKeywords { get; set; }
        public int passCount { get { return 1; } }
        public int renderQueue { get; set; } = -1;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        // No shader is compiled, so the properties known are those that a value was set for.
        public bool HasProperty(string name) { return values.ContainsKey(name); }
        public Color GetColor(string name)
        {
            object value;
            return m_Values.TryGetValue(name, out value) && value is Color ? (Color)value : new Color(0F, 0F, 0F, 0F);
        }
        public Texture GetTexture(string name)
        {
            object value;
            return m_Values.TryGetValue(name, out value) ? value as Texture : null;
        }

        public void EnableKeyword(string keyword)
        {
            if (System.Array.IndexOf(shaderKeywords, keyword) < 0)
            {
                string[] keywords = shaderKeywords;
                System.Array.Resize(ref keywords, keywords.Length + 1);
                keywords[keywords.Length - 1] = keyword;
                shaderKeywords = keywords;
            }
        }
        public void DisableKeyword(string keyword) { shaderKeywords = System.Array.FindAll(shaderKeywords, k => k != keyword); }

        // The shader's tags are not known (no shader is compiled): every tag is empty.
        public string GetTag(string tag, bool searchFallbacks) { return ""; }

        public bool SetPass(int pass) { return true; }
    }
}
