// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }
}
