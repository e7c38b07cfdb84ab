// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        public bool enabled = true;
    }
}
