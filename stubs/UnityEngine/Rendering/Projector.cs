// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    // Holds its material; projects nothing.
    public sealed class Projector : Behaviour
    {
        public Material material { get; set; }
    }
}
