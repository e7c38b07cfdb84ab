/*
 * Tutorial step that asks the player to switch weapons. It shows only the switch-weapon button
 * with focus and a localized text key chosen by the caller. It completes when the game reports a
 * finished player weapon change. OnFinish clears focus; no analytics step is logged.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;

    public class TutorialStep_TapSwitchButton : TutorialStep, Message.ISubscriber, MessagePlayerWeaponChangeFinished.ISubscriber
    {

        /// <summary>
        /// The message is a key, passed unchanged to ShowLocalized in OnStart.
        /// </summary>
        public TutorialStep_TapSwitchButton(String message)
        {
            _message = message;
        }

        protected override void OnStart()
        {
            HideAll();

            ShowAndUnlock(TutorialElements.ItemType.SwitchWeaponButton);

            hud.Focus.FocusOn(TutorialElements.ItemType.SwitchWeaponButton);
            hud.Message.ShowLocalized(_message);

            // The flag is reset before subscribing, so only changes that finish after the step
            // starts count.
            _weaponSwitched = false;
            GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            hud.Focus.ClearFocus();
        }

        protected override void OnCleanup()
        {
            GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Unsubscribe(this);
        }

        protected override Boolean IsComplete()
        {
            return _weaponSwitched;
        }

        #region MessagePlayerWeaponChangeFinished.ISubscriber
        /// <summary>
        /// Any finished weapon change completes the step, whichever weapon is now selected.
        /// </summary>
        public void OnPlayerWeaponChangeFinished(PlayerWeapon weapon)
        {
            _weaponSwitched = true;
        }
        #endregion

        private readonly String _message;
        private Boolean _weaponSwitched;
    }
}
