// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        RGB565 = 4,
        ARGB4444 = 5,
        ARGB1555 = 6,
        Default = 7,
        DefaultHDR = 9,
        RFloat = 14,
        RGHalf = 13,
        RHalf = 15,
        R8 = 16,
    }
}
