// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // Keeps its clock; emits and draws no particles.
    public sealed class ParticleSystem : Component
    {
        public float duration { get; set; } = 5F;
        public float time { get; set; }
        public float playbackSpeed { get; set; } = 1F;
        public int particleCount { get { return 0; } }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Time never advances while playing in this stub, whereas Unity moves it forward each
        /// frame.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; time = 0F; }
        public void Clear() { }

        public void Emit(Particle particle) { }

        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float size;
            public Color32 color;
            public float lifetime;
            public float startLifetime;
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            time = restart ? t : time + t;
            isPlaying = false;
        }
    }
}
