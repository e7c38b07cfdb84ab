// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public PhysicMaterial sharedMaterial { get; set; }

        public Rigidbody attachedRigidbody { get; set; }

        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
}
