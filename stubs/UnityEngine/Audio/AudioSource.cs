// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // Holds its clip and volume; plays no sound.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1F;

        public void Play() { }
        public void Stop() { }
    }
}
