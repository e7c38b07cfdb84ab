// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // A fixed-size landscape screen; SetResolution keeps the size it is given.
    public sealed class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static Resolution[] resolutions
        {
            get { return new[] { new Resolution { width = width, height = height, refreshRate = 60 } }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
