// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine.Assertions
{
    // src names this namespace and calls none of its members.
    public static class Assert
    {
    }
}
