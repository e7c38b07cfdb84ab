// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }
}
