/*
 * Runs a first-person weapon change as a player state. Entering plays the change-weapon animation
 * on the base layer and asks the controller to switch weapons. When a weapon change start message
 * arrives, the old weapon disappears, the weapon is reattached and made to appear, and the
 * switch-moment message is sent between those two steps. The state is ready to leave only once the
 * appear callback or an abort sets _switchComplete. Bomb planting or a move-to-node event aborts
 * the change and restores the default base layer.
 */
using Zenmetor.CharacterActor;
using Zenmetor.Actor;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateChangeWeapon1 : PlayerInterruptibleState,
        MessagePlayerWeaponChangeStarted.ISubscriber,
        Message.ISubscriber,
        MessageBombPlantingStarted.ISubscriber
    {
        /// <summary>
        /// Set by the appear callback or by an abort. It gates IsStateReadyToSwitch and makes a
        /// disappear callback that arrives after an abort return at once.
        /// </summary>
        bool _switchComplete = false;
        /// <summary>
        /// Records that the reattach and the switch-moment message have happened, so an abort does
        /// them only when they are still pending.
        /// </summary>
        bool _switchMomentOccured = false;
        protected override void OnEnter( PlayerState prevState)
        {
            base.OnEnter( prevState);

            // Both flags are reset on every entry so values from an earlier change don't carry
            // into this one.
            _switchMomentOccured = false;
            _switchComplete = false;

            // These subscriptions are removed in OnExit before the base exit runs.
            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);

            GetPlayerController().Protagonist.animationBehaviour.BaseLayerAction = (int)AnimationBehaviour.BaseLayer.ChangedWeapon;
            GetPlayerController().SwitchWeaponInFirstPersonView();
        }

        protected override void OnExit()
        {
            GameMessenger.Get<MessageBombPlantingStarted>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Unsubscribe(this);
            // The parent method must be called after unsubscribing from the messages
            base.OnExit();
        }

        protected override void OnDestroy()
        {
            OnExit();
			Destroy();
        }

        public override bool IsStateReadyToSwitch()
        {
            return _switchComplete;
        }

        public void OnPlayerWeaponChangeStarted( PlayerWeapon weapon)
        {
            (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.DissapearWeapon(OnDissapearCompleted);
        }

        void OnDissapearCompleted()
        {
            // Once an abort has completed the switch, a disappear callback arriving later would
            // otherwise reattach and show the weapon a second time.
            if (_switchComplete == true)
                return;
            PlayerWeaponBehaviour weaponBeh = GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour;
            weaponBeh.ReattachWeaponToFirstPerson();
            weaponBeh.firstPersonBehaviour.AppearWeapon(OnAppearCompleted);
            // Set just before the message is sent, so AbortSwitchWeapons can tell that both steps
            // are done and won't repeat them.
            _switchMomentOccured = true;
            GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Send();
        }

        public void OnAppearCompleted()
        {
            GetPlayerController().Protagonist.animationBehaviour.BaseLayerAction = (int)AnimationBehaviour.BaseLayer.Default;
            _switchComplete = true;
        }
        public void OnBombPlantingStarted()
        {
            Interruption = true;
            AbortSwitchWeapons();

            // The planting state is told to come back to this weapon-change state type when it
            // ends.
            GetState<PlayerStatePlantingBomb>().SetBaseState(typeof(PlayerStateChangeWeapon1));
            StateNeedToBeChangedTo(typeof(PlayerStatePlantingBomb));
        }

        private void AbortSwitchWeapons()
        {
            PlayerWeaponBehaviour weaponBeh = GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour;
            weaponBeh.AbortWeaponChange();
            // If the disappear had not finished, the weapon was never reattached. It is done here,
            // and the message is sent, so listeners see the switch moment exactly once per change.
            if (_switchMomentOccured == false)
            {
                weaponBeh.ReattachWeaponToFirstPerson();
                GameMessenger.Get<MessagePlayerWeaponSwitchMomentOccured>().Send();
            }
            weaponBeh.FinishAppearingWeaponAnimation();
            // Marks the switch as done so the state reports ready even though no appear callback
            // ran.
            _switchComplete = true;

            GetPlayerController().Protagonist.animationBehaviour.BaseLayerAction = (int)AnimationBehaviour.BaseLayer.Default;
        }

        protected override IEnumerable<Type> GetStatesToSwitchToMoveToNode()
        {
            // The state queue requested when the player is sent to a node during the change:
            // transition to run, then run.
            return new Type[] { typeof(PlayerStateTransitionToRun), typeof(PlayerStateRun) };
        }

        protected override void OnPlayerMoveToNodeEvent()
        {
            // A move during the change ends it at once instead of waiting for the animations.
            AbortSwitchWeapons();
        }
    }
}
