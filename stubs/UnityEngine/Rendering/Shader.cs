// Stands in for the Unity engine (UnityEngine): see README.md.
using System.Collections.Generic;

namespace UnityEngine
{
    // Holds its name and the global values set on it; compiles and draws nothing.
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
        static readonly HashSet<string> s_GlobalKeywords = new HashSet<string>();
        static readonly Dictionary<int, float> s_GlobalFloats = new Dictionary<int, float>();

        public static int globalMaximumLOD = int.MaxValue;

        public int maximumLOD { get; set; } = -1;

        /// <summary>
        /// Any name gives a new Shader here, never null, while Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_PropertyIds.TryGetValue(name, out id))
            {
                id = s_PropertyIds.Count + 1;
                s_PropertyIds[name] = id;
            }
            return id;
        }

        public static void EnableKeyword(string keyword) { s_GlobalKeywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { s_GlobalKeywords.Remove(keyword); }
        public static void SetGlobalFloat(string propertyName, float value) { SetGlobalFloat(PropertyToID(propertyName), value); }
        public static void SetGlobalFloat(int nameID, float value) { s_GlobalFloats[nameID] = value; }
    }
}
