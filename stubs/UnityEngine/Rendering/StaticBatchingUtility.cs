// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // Combines meshes for drawing; nothing is drawn, so the objects stay as they are.
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
    }
}
