// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // The player's clock: it moves by the player's fixed step each frame, whatever the wall clock does.
    public static class Time
    {
        static float _timeScale = 1f;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float smoothDeltaTime { get { return deltaTime; } }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float realtimeSinceStartup { get; private set; }

        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        internal static float levelLoadTime;

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * _timeScale;
            time += deltaTime;
            realtimeSinceStartup += step;
        }
    }
}
