// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5F;
    }
}
