// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int nameHash { get; set; }
        public int tagHash { get; set; }
        public float normalizedTime { get; set; }
        public float length { get; set; }

        public bool IsName(string name) { return Animator.StringToHash(name) == nameHash; }
        public bool IsTag(string tag) { return Animator.StringToHash(tag) == tagHash; }
    }
}
