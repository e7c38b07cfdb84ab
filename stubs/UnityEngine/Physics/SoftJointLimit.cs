// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public struct SoftJointLimit
    {
        public float limit { get; set; }
    }
}
