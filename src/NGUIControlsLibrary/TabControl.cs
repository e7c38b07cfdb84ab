using System;
using System.Collections.Generic;
using UnityEngine;

namespace NGUIControlsLibrary
{
    /// <summary>
    /// A group of tab buttons of which at most one is selected. Selecting a button marks it and
    /// unmarks the others; with the event asked for, the button's click handlers run as a click on
    /// it runs them, and OnSelected is told of the new selection.
    /// </summary>
    public class TabControl : MonoBehaviour
    {
        public List<TabButton> Items = new List<TabButton>();
        public TabButton InitiallySelectedItem;
        public bool IsEnabled = true;

        public event Action<TabButton> OnSelected;

        protected TabButton _selectedItem;

        public TabButton SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                SelectItem(value, true);
            }
        }

        void Awake()
        {
            foreach (TabButton button in GetComponentsInChildren<TabButton>(true))
            {
                if (!Items.Contains(button))
                {
                    AddButton(button);
                }
            }
            foreach (TabButton button in Items)
            {
                button.tabControl = this;
            }
            // The initial tab is selected as the control wakes, so the screen that holds it (and
            // subscribed in its own Awake) opens on that tab; callers that subscribe later force a
            // reselection.
            if (InitiallySelectedItem != null)
            {
                SelectItem(InitiallySelectedItem, true);
            }
        }

        public void AddButton(TabButton button)
        {
            if (button == null)
            {
                return;
            }
            button.tabControl = this;
            if (!Items.Contains(button))
            {
                Items.Add(button);
            }
        }

        public void RemoveAllButtons()
        {
            Items.Clear();
            _selectedItem = null;
        }

        public void SelectItem(TabButton selectedItem)
        {
            SelectItem(selectedItem, true);
        }

        public void SelectItem(TabButton selectedItem, bool fireOnClick)
        {
            SelectItem(selectedItem, fireOnClick, false);
        }

        public virtual void SelectItem(TabButton selectedItem, bool shouldInvokeEvent, bool forceRefresh)
        {
            if ((selectedItem == _selectedItem && !forceRefresh) || !IsEnabled)
            {
                return;
            }
            SelectItemImpl(selectedItem, shouldInvokeEvent);
        }

        public void ResetSelection(bool shouldInvokeEvent)
        {
            SelectItemImpl(null, shouldInvokeEvent);
        }

        protected void SelectItemImpl(TabButton selectedItem, bool shouldInvokeEvent)
        {
            _selectedItem = selectedItem;
            foreach (TabButton button in Items)
            {
                if (button != null)
                {
                    button.SetSelected(button == selectedItem);
                }
            }
            if (shouldInvokeEvent && selectedItem != null)
            {
                foreach (UIButton button in selectedItem.GetComponents<UIButton>())
                {
                    EventDelegate.Execute(button.onClick);
                }
            }
            if (shouldInvokeEvent && OnSelected != null)
            {
                OnSelected(selectedItem);
            }
        }
    }
}
