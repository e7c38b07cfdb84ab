// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }
}
