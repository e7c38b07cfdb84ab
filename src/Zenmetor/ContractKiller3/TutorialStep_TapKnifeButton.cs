/*
 * Tutorial step that prompts the player to choose the knife. It shows only the knife button, with
 * focus, a TopRight-pivot arrow and the text. It completes once the HUD reports the KnifeThrowing
 * state.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;

    public class TutorialStep_TapKnifeButton : TutorialStep, Message.ISubscriber, MessageHUDState.ISubscriber
    {
        private bool _readyToThrow;

        protected override String Text()
        {
            return "LID_TM_CHOOSE_KNIFE";
        }

        protected override void OnStart()
        {
            HideAll();
            ShowAndUnlock(TutorialElements.ItemType.KnifeButon);

            hud.Focus.FocusOn(TutorialElements.ItemType.KnifeButon);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.KnifeButon), UIWidget.Pivot.TopRight);

            hud.Message.Show(LocalizedText);

            _readyToThrow = false;

            GameMessenger.Get<MessageHUDState>().Subscribe(this);
        }

        /// <summary>
        /// Logs no analytics and clears no focus, so the knife highlight stays until a later step
        /// changes it.
        /// </summary>
        protected override void OnFinish()
        {
        }

        protected override void OnCleanup()
        {
            GameMessenger.Get<MessageHUDState>().Unsubscribe(this);
        }

        protected override Boolean IsComplete()
        {
            return _readyToThrow;
        }

        #region Message.ISubscriber implementation
        public void OnHUDStateChanged(HUDState state)
        {
            // The flag is latched: a later HUD state change does not undo it.
            if(state == HUDState.KnifeThrowing)
            {
                _readyToThrow = true;
            }
        }
        #endregion
    }
}
