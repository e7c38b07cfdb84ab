/*
 * Tutorial step that teaches the cover (crouch) button. It hides all HUD elements, shows and
 * unlocks the cover button, shows the weapon but locks it, highlights the button and shows the
 * cover text. The step completes on a Crouch press, or at once if the current weapon has no ammo.
 * OnFinish logs analytics, clears focus and turns the crosshair back on.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;

    public class TutorialStep_TapCoverButton : TutorialStep, Message.ISubscriber, MessageInput.ISubscriber
    {
        private bool _coverButtonPressed;

        protected override String Text()
        {
            return "LID_TM_COVER";
        }

        protected override void OnStart()
        {
            HideAll();
            ShowAndUnlock(TutorialElements.ItemType.CoverButton);
            ShowAndLock(TutorialElements.ItemType.Weapon);

            // focus and arrow
            hud.Focus.FocusOn(TutorialElements.ItemType.CoverButton);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.CoverButton), UIWidget.Pivot.TopLeft);

            hud.Message.Show(LocalizedText);

            PlayerWeapon currentWeapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
            // With ammo of 0 or less the crouch input is never subscribed, so the step is already
            // complete on its first IsComplete check.
            if(currentWeapon.ammo > 0) // if player has some ammo - wait for the cover button
            {
                _coverButtonPressed = false;
                GameMessenger.Get<MessageInput>().Subscribe(this);
            }
            else // player has no ammo - don't bother
            {
                _coverButtonPressed = true;
            }
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T1_GET_COVER);
            
            hud.Focus.ClearFocus();
            GameMessenger.Get<MessageCrosshairVisibility>().Send(true);
        }

        protected override void OnCleanup()
        {
            // Runs on both paths, including the no-ammo path where Subscribe was never called.
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
        }

        protected override Boolean IsComplete()
        {
            return _coverButtonPressed;
        }

        /// <summary>
        /// Only a Crouch press counts. Releases and every other input type leave the flag as it is.
        /// </summary>
        public void OnInput(MessageInput.Type inputType, Boolean pressed)
        {
            if (pressed && inputType == MessageInput.Type.Crouch)
            {
                _coverButtonPressed = true;
            }
        }
    }
}
