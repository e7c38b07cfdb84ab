// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform;
    }
}
