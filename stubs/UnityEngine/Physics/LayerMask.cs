// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // Layers by name: the engine's built-in ones, then each new name takes the next user layer (8 to 31),
    // as the project's layer settings are not here.
    public struct LayerMask
    {
        static readonly System.Collections.Generic.List<string> s_Layers =
            new System.Collections.Generic.List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        [SerializeField] int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask mask; mask.m_Mask = intVal; return mask; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int layer = s_Layers.IndexOf(layerName);
            if (layer != -1) return layer;
            if (s_Layers.Count == 32) return -1;
            s_Layers.Add(layerName);
            return s_Layers.Count - 1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
