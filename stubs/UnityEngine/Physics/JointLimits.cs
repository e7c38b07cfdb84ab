// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public struct JointLimits
    {
        public float min { get; set; }
        public float max { get; set; }
    }
}
