/*
 * Switches a store button between limited-time-offer and regular states, and locks or unlocks both
 * states together.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class LandingStoreSkinButton : MonoBehaviour
    {
        public GameObject ActiveLTOState;
        public GameObject InactiveLTOState;
        public UIWidget AnchoringWidget;

        private int _originalImageSize;

        private LockableButton _activeLTOButton;
        private LockableButton _inactiveLTOButton;

        void Awake()
        {
            // The starting height is cached so UpdateState can restore it when the offer ends.
            _originalImageSize = AnchoringWidget.height;
            _activeLTOButton = ActiveLTOState.GetComponent<LockableButton>();
            _inactiveLTOButton = InactiveLTOState.GetComponent<LockableButton>();
        }

        public void UpdateState(bool isLTOActive)
        {
            ActiveLTOState.SetActive(isLTOActive);
            InactiveLTOState.SetActive(!isLTOActive);
            AnchoringWidget.height = isLTOActive ? 2 : _originalImageSize;
        }

        /// <summary>
        /// Both state objects need a LockableButton component, because Awake takes them without a
        /// check.
        /// </summary>
        public void SetLocked(bool locked)
        {
            _activeLTOButton.SetLocked(locked);
            _inactiveLTOButton.SetLocked(locked);
        }

        /// <summary>
        /// Reads only the active-state button. Without its LockableButton, this reports unlocked.
        /// </summary>
        public bool IsLocked()
        {
            return _activeLTOButton != null && _activeLTOButton.IsLocked();
        }
    }
}
