// Stands in for the Unity engine (UnityEngine): see README.md.
using System.Collections.Generic;

namespace UnityEngine
{
    // Keeps the values set on it; draws nothing.
    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; shaderKeywords = new string[0]; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            shaderKeywords = (string[])source.shaderKeywords.Clone();
            m_Values = new Dictionary<string, object>(source.m_Values);
        }

        public Shader shader { get; set; }
        public string[] shaderKeywords { get; set; }
        public int passCount { get { return 1; } }
        public int renderQueue { get; set; } = -1;
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetFloat(string name, float value) { m_Values[name] = value; }
        public void SetColor(string name, Color value) { m_Values[name] = value; }
        public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { m_Values[name] = value; }
        public void SetTexture(string name, Texture value) { m_Values[name] = value; }
        public Texture GetTexture(string name)
        {
            object value;
            return m_Values.TryGetValue(name, out value) ? value as Texture : null;
        }

        public bool SetPass(int pass) { return true; }
    }
}
