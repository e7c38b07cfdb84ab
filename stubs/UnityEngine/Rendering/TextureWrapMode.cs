// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }
}
