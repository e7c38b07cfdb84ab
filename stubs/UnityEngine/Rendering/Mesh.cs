// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // Holds the arrays set on it.
    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
    }
}
