/*
 * Reacts to each HUD state message by showing or hiding its element at once. The element is
 * visible only if the new state is listed in VisibleInStates and no TutorialElement on the same
 * object reports itself not visible.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    [RequireComponent(typeof(HUDElementVisibility))]
    public class HUDElementVisibilityController : MonoBehaviour,
        MessageHUDState.ISubscriber
    {
        public HUDState[] VisibleInStates;

        private HUDElementVisibility _hudElementVisibility;

        #region MonoBehaviour

        void Awake()
        {
            _hudElementVisibility = GetComponent<HUDElementVisibility>();
        }

        void Start()
        {
            GameMessenger.Get<MessageHUDState>().Subscribe(this);
        }

        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        #endregion

        #region MessageHUDState.ISubscriber

        public void OnHUDStateChanged(HUDState state)
        {
            bool isVisible = VisibleInState(state) && !HiddenByTutorial();
            _hudElementVisibility.SetVisibility(isVisible);
        }

        #endregion

        private bool VisibleInState(HUDState state)
        {
            // This is a linear scan. With an empty array the element is hidden in every state.
            foreach (HUDState s in VisibleInStates)
            {
                if (state == s) return true;
            }

            return false;
        }

        private bool HiddenByTutorial()
        {
            // The component is looked up on every call. When none is present, the element is not
            // hidden.
            TutorialElement te = GetComponent<TutorialElement>();
            if (te != null && !te.Visible) return true;

            return false;
        }
    }
}
