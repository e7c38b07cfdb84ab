// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public struct Quaternion
    {
        public float x, y, z, w;
    }
}
