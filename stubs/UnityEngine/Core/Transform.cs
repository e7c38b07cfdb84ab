// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
    }
}
