// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public enum EventType
    {
        Repaint = 7,
        Layout = 8
    }
}
