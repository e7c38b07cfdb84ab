// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    /// <summary>
    /// A hit's transform here is always the collider's, even when the collider's rigidbody is on a
    /// parent; Unity gives that rigidbody's transform.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 barycentricCoordinate { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }
}
