// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public class Object
    {
        public string name;
    }
}
