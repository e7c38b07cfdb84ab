// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // Holds the values set on it.
    public sealed class AnimationState
    {
        public AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public bool enabled { get; set; }
        public int layer { get; set; }
        public float speed { get; set; } = 1F;
        public float time { get; set; }
        public float length { get { return clip != null ? clip.length : 0F; } }
        public float normalizedTime
        {
            get { return length > 0F ? time / length : 0F; }
            set { time = value * length; }
        }
    }
}
