using System.Collections.Generic;
using UnityEngine;

namespace NGUIControlsLibrary
{
    /// <summary>
    /// A row of dots that tells which page of a scroll is shown: Create makes the dots from the
    /// prefab under the grid, UpdateForProgress marks the dot nearest the scroll value (0 to 1).
    /// </summary>
    public class ProgressDotsControl : MonoBehaviour
    {
        public GameObject DotPrefab;
        public UIGrid Grid;

        private readonly List<GameObject> _dots = new List<GameObject>();

        public void Create(int count)
        {
            foreach (GameObject dot in _dots)
            {
                Destroy(dot);
            }
            _dots.Clear();

            Transform parent = Grid != null ? Grid.transform : transform;
            for (int i = 0; i < count; i++)
            {
                GameObject dot = (GameObject)Instantiate(DotPrefab);
                dot.transform.parent = parent;
                dot.transform.localScale = Vector3.one;
                _dots.Add(dot);
            }
            if (Grid != null)
            {
                Grid.Reposition();
            }
            UpdateForProgress(0f);
        }

        public void UpdateForProgress(float progress)
        {
            if (_dots.Count == 0)
            {
                return;
            }
            int current = Mathf.RoundToInt(Mathf.Clamp01(progress) * (_dots.Count - 1));
            for (int i = 0; i < _dots.Count; i++)
            {
                // The dots are ProgressDot<T> of any part type, so the mark goes by message.
                _dots[i].SendMessage("SetMarked", i == current, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
