// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public PhysicMaterial sharedMaterial { get; set; }

        // The rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
}
