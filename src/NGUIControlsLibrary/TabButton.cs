/*
 * Lets a tab's button select itself in the nearest TabControl above it. It shows its selection by
 * switching its own enabled UIButtons between pressed and normal.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NGUIControlsLibrary
{
    /// <summary>
    /// One button of a TabControl. A click selects it in its control; a selected button shows its
    /// buttons pressed.
    /// </summary>
    public class TabButton : MonoBehaviour
    {
        [System.NonSerialized]
        public TabControl tabControl;

        private List<UIButton> _buttons;

        public bool IsSelected { get; private set; }

        public void Select()
        {
            if (tabControl == null)
            {
                // The control is looked up on first use, so the field need not be set. Without a
                // TabControl among the parents, Select does nothing.
                tabControl = GetComponentInParent<TabControl>();
            }
            if (tabControl != null)
            {
                tabControl.SelectItem(this, true);
            }
        }

        public void SetSelected(bool selected)
        {
            IsSelected = selected;
            if (_buttons == null)
            {
                // The UIButton list is cached on first use. RefreshButtonInfos must run again if
                // UIButtons are added or removed.
                RefreshButtonInfos();
            }
            foreach (UIButton button in _buttons)
            {
                // Disabled buttons keep their current look.
                if (button.isEnabled)
                {
                    button.SetState(selected ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal, true);
                }
            }
        }

        public void RefreshButtonInfos()
        {
            _buttons = new List<UIButton>(GetComponents<UIButton>());
        }

        void OnClick()
        {
            Select();
        }
    }
}
