// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
    }
}
