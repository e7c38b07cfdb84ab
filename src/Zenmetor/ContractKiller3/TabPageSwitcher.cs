/*
 * Shows the page whose position in tabPages matches the selected tab button's position in the tab
 * control, and hides all others.
 */
using System.Collections.Generic;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(TabControl))]
    public class TabPageSwitcher : MonoBehaviour
    {
        private TabControl _tabControl;
        public List<GameObject> tabPages = new List<GameObject>();

        void Awake()
        {
        }

        void Start()
        {
            _tabControl = GetComponent<TabControl>();
            _tabControl.OnSelected += OnSelected;
            _tabControl.IsEnabled = true;
            if (_tabControl.InitiallySelectedItem != null)
            {
                // Clears the initial item's selected state before selecting it through the
                // control.
                _tabControl.InitiallySelectedItem.SetSelected(false);
                _tabControl.SelectItem(_tabControl.InitiallySelectedItem, true, true);
            }
            // Also syncs the pages directly; a null initial item gives index -1 and changes
            // nothing.
            OnSelected(_tabControl.InitiallySelectedItem);
        }

        void OnSelected(TabButton btn)
        {
            int btnIndex = _tabControl.Items.IndexOf(btn);
            // A button without a matching page leaves all pages as they are. With three pages,
            // index 1 shows page 1 and hides pages 0 and 2.
            if (btnIndex < 0) return;
            if (btnIndex >= tabPages.Count) return;
            for (int i = 0; i < tabPages.Count; i++)
            {
                tabPages[i].SetActive(i == btnIndex);
            }
        }
    }
}
