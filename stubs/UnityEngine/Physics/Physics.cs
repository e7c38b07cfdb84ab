// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // No physics world: a ray or overlap query finds nothing.
    public class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0F, -9.81F, 0F);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(origin, direction, out hitInfo, Mathf.Infinity, -1);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) { return new RaycastHit[0]; }
        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, -1); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) { return new Collider[0]; }
        /// <summary>
        /// Does nothing in this stub, while Unity stops the two colliders from colliding with each
        /// other.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2) { }
    }
}
