// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    /// <summary>
    /// Setting the flag to its current value does nothing; a real change reaches Scene.Refresh only
    /// for a MonoBehaviour.
    /// </summary>
    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour b) Scene.Refresh(b);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }
}
