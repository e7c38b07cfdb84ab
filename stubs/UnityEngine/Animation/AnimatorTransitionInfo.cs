// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public struct AnimatorTransitionInfo
    {
        public float normalizedTime { get; set; }
    }
}
