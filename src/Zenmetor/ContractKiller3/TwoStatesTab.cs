/*
 * Tab that shows one of two child objects, the selected one or the unselected one. Awake starts
 * the tab deselected, and the selected property reports whether the selected object is active.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
    public class TwoStatesTab : MonoBehaviour
    {
        public GameObject Selected;
        public GameObject Unselected;

        public bool selected {
            get {
                return Selected.activeSelf;
            }
        }

        public void Select()
        {
            SetSelected(true);
        }

        public void Deselect()
        {
            SetSelected(false);
        }

        public void SetSelected(bool selected)
        {
            Selected.SetActive(selected);
            Unselected.SetActive(!selected);
        }

        void Awake()
        {
            SetSelected(false);
        }
    }

}
