using UnityEngine;

namespace NGUIControlsLibrary
{
    /// <summary>
    /// One dot of a ProgressDotsControl: its Marked part shows while it is the current dot, its
    /// Unmarked part otherwise.
    /// </summary>
    public class ProgressDot<T> : MonoBehaviour where T : Component
    {
        public T Marked;
        public T Unmarked;

        public void SetMarked(bool marked)
        {
            if (Marked != null)
            {
                Marked.gameObject.SetActive(marked);
            }
            if (Unmarked != null)
            {
                Unmarked.gameObject.SetActive(!marked);
            }
        }
    }
}
