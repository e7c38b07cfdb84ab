// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public class Collision
    {
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
    }
}
