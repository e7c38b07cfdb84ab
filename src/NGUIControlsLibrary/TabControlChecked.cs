/*
 * Keeps a tab control from switching tabs directly: a new, non-null selection goes through
 * ScreensManager.CheckClosePossibility and is applied only when that call runs the callback it is
 * given.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace NGUIControlsLibrary
{
    public class TabControlChecked : TabControl
    {
        public override void SelectItem(TabButton selectedItem, bool shouldInvokeEvent, bool forceRefresh)
        {
            // Re-selecting the current tab does nothing unless forceRefresh is set, and a disabled
            // control ignores every request.
            if ((selectedItem == _selectedItem && !forceRefresh) || !IsEnabled)
            {
                return;
            }

            if (null != selectedItem && null != ScreensManager.Instance) {
                ScreensManager.Instance.CheckClosePossibility(() =>
                {
                    SelectItemImpl(selectedItem, shouldInvokeEvent);
                });
            }
            else {
                SelectItemImpl(selectedItem, shouldInvokeEvent);
            }
        }
    }
}
