// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;
    }
}
