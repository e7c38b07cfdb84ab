/*
 * Tab handle for the chat panel. It shows a lock state, dims itself and enables a blocker when
 * disabled, and swaps its open and close icons.
 */
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3 {
    public class ChatTongue : MonoBehaviour {
        //---PUBLIC---
        public LockableButton Lock;
        public GameObject iconOpen;
        public GameObject iconClose;
        public GameObject blocker;

        //---PUBLIC FUNCTIONS---
        public void SetLocked (bool locked) {
            Lock.SetLocked(locked);
        }

        public void SetDisabled (bool disabled) {
            // Disabling halves alpha to 0.5 and activates the blocker; enabling restores full
            // alpha.
            gameObject.GetComponent<UIWidget>().alpha = disabled? 0.5f : 1.0f;
            blocker.SetActive(disabled);
        }

        public void SetOpened (bool opened) {
            // When open, the close icon is shown; when closed, the open icon is shown.
            iconOpen.SetActive(!opened);
            iconClose.SetActive(opened);
        }
    }
}
