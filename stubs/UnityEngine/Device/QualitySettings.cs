// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // Holds the settings set on it.
    public sealed class QualitySettings
    {
        static int s_Level = 2;

        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int masterTextureLimit { get; set; }
        public static int antiAliasing { get; set; }
        public static float lodBias { get; set; } = 1F;
        public static BlendWeights blendWeights { get; set; } = BlendWeights.TwoBones;

        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
    }
}
