/*
 * Tutorial step that asks the player to shoot an enemy. It shows Fire and Zoom and starts with
 * focus on Fire. As the view changes it moves focus and arrow between Zoom (when not zoomed) and
 * Fire (when zoomed). It completes on a unit death message, then logs analytics, clears focus and
 * sends a Fire release.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;

    public class TutorialStep_TapShootToKill : TutorialStep, Message.ISubscriber, MessageAmmoChanged.ISubscriber, MessageUnitDied.ISubscriber, MessageViewChangeFinished.ISubscriber
    {
        private Boolean _enemyKilled;
        private Boolean _shotOccured;

        protected override String Text()
        {
            return "LID_TM_SHOT";
        }

        protected override void OnStart()
        {
            // hide everything at start first
            HideAll();

            // show and unblock not blocked items       
            ShowAndUnlock(TutorialElements.ItemType.Fire);
            ShowAndUnlock(TutorialElements.ItemType.ZoomButton);
            // Focus starts on Fire no matter what the current view is. The zoom button is only
            // highlighted after a view change to FirstPerson or ThirdPerson.
            FocusOnFireButton();

            hud.Message.Show(LocalizedText);

            GameMessenger.Get<MessageUnitDied>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessageAmmoChanged>().Subscribe(this);

            _shotOccured = false;
            _enemyKilled = false;
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T1_ENEMY1_KILLED);
            
            hud.Focus.ClearFocus();
            // Sends a Fire-released input when the step ends, so MessageInput subscribers stop
            // seeing Fire as pressed.
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
        }

        protected override void OnCleanup()
        {
            GameMessenger.Get<MessageUnitDied>().Unsubscribe(this);
            GameMessenger.Get<MessageViewChangeFinished>().Unsubscribe(this);
            GameMessenger.Get<MessageAmmoChanged>().Unsubscribe(this);
        }

        protected override Boolean IsComplete()
        {
            return _enemyKilled;
        }

        #region Message.ISubscriber Methods
        /// <summary>
        /// Any reported unit death completes the step. The unit, weapon and hit arguments are not
        /// checked.
        /// </summary>
        public void OnUnitDied(Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable)
        {
            _enemyKilled = true;
        }

        public void OnViewChangeFinished(ViewType viewType)
        {
            // For example, after leaving zoom into FirstPerson, focus moves to Zoom; after zooming
            // in again, focus returns to Fire. Any other view type leaves focus where it is.
            switch(viewType)
            {
                case ViewType.FirstPerson:
                case ViewType.ThirdPerson:
                    FocusOnZoomButton();
                    break;

                case ViewType.FirstPersonZooming:
                    FocusOnFireButton();
                    break;
            }
        }
        #endregion

        #region MessageAmmoChanged.ISubscriber implementation
        public void OnAmmoChanged(Actor.IAmmoWeapon weapon, long ammo, long ammoCapacity)
        {
            // Only the first ammo change from a PlayerWeapon sets the flag. Ammo changes from
            // other weapon kinds are ignored.
            if(!_shotOccured && weapon is PlayerWeapon)
            {
                _shotOccured = true;
            }
        }
        #endregion

        #region Private Methods

        // focus on Fire button and draw arrow
        private void FocusOnFireButton()
        {
            hud.Focus.FocusOn(TutorialElements.ItemType.Fire);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.Fire), UIWidget.Pivot.TopLeft);
        }

        // focus on Zoom(Scope) button and draw arrow
        private void FocusOnZoomButton()
        {
            hud.Focus.FocusOn(TutorialElements.ItemType.ZoomButton);
            // Zoom uses a TopRight arrow pivot, while Fire uses TopLeft.
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.ZoomButton), UIWidget.Pivot.TopRight);
        }
        #endregion

    }
}
