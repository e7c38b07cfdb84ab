/*
 * Keeps the current weapon firing while the fire input is held, then returns to the state it came
 * from. The caller sets _baseState through SetBaseState before requesting this state. Entering
 * subscribes to move, input, low-ammo and bomb messages and starts firing, or takes the low-ammo
 * path when no ammo is left. OnUpdate stops firing when fire is released and, for weapons that
 * don't fire in bursts, toggles firing around overheating. Low ammo, node moves and bomb planting
 * each request their own state queue. Sync PVP missions use first-person reload and bolt states,
 * while other missions reload through third person.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateFire : PlayerState,
        Message.ISubscriber,
        MessagePlayerMoveToNode.ISubscriber,
        MessageInput.ISubscriber,
        PlayerStateProperty.IAbleToSwitchWeapon,
        MessageBombPlantingStarted.ISubscriber,
        MessageLowAmmo.ISubscriber
    {
        /// <summary>
        /// The state type to return to, for example PlayerStateFirstPerson as set by that state
        /// before it fires. Comparing it against the scope and first-person types selects the bolt
        /// and reload queues.
        /// </summary>
        private Type _baseState;
        public PlayerStateFire()
        {
            
        }

        public void SetBaseState(Type baseState)
        {
            _baseState = baseState;
        }

        protected override void OnEnter( PlayerState prevState)
        {
            base.OnEnter( prevState);

            GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
            GameMessenger.Get<MessageInput>().Subscribe(this);
            GameMessenger.Get<MessageLowAmmo>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);

            // With no ammo left, firing never starts and the reload path is taken during entry.
            if (GetPlayerController().WeaponController.CurrentWeapon.ammoProvider.AnyAmmoLeft())
            {
                GetPlayerController().WeaponController.Fire(true);
            }
            else
            {
                OnLowAmmo();
            }
        }

        protected override void OnExit()
        {
            // Removes every subscription made in OnEnter in one call.
            GameMessenger.UnsubscribeFromAll(this);

            // Stops the weapon whenever the state is left, whatever caused the exit.
            StopFire();

            base.OnExit();
        }

        protected override void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
            base.OnDestroy();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // The held fire input is polled every frame, alongside the release message handled in
            // ProcessUnpressed.
            if (InputMessageActive(MessageInput.Type.Fire) == false)
            {
                StopFire();
                SwitchToBaseState(true);
            }

            var currentWeapon = GetPlayerController().WeaponController.CurrentWeapon;

            // Burst weapons skip the overheat toggling. For other weapons, firing stops while the
            // weapon is overheated and restarts once it has cooled. For example, shooting while
            // overheated calls Fire(false), and a later frame that is not shooting and not
            // overheated calls Fire(true).
            if (currentWeapon.fireType != FireType.burst)
            {
                if (GetPlayerController().Protagonist.shootingBehaviour.isShooting &&
                    currentWeapon.IsOverheated())
                {
                    GetPlayerController().WeaponController.Fire(false);
                }
                else if (GetPlayerController().Protagonist.shootingBehaviour.isShooting == false && !currentWeapon.IsOverheated())
                {
                    GetPlayerController().WeaponController.Fire(true);
                }
            }
        }

        public void OnPlayerMoveToNode( PlayerNode node)
        {
            GetPlayerController().WeaponController.Fire(false);
            // The target node must be set before the transition-to-run state is queued.
            GetState<PlayerStateTransitionToRun>().SetTargetNode( node);
            StateNeedToBeChangedTo( typeof( PlayerStateTransitionToRun), typeof( PlayerStateRun));
        }
        
        public void OnInput( MessageInput.Type inputType, bool pressed)
        {
            if( pressed == false)
                ProcessUnpressed(inputType);
        }

        public void OnBombPlantingStarted()
        {
            // The planting state is told to come back to this fire state when it ends.
            GetState<PlayerStatePlantingBomb>().SetBaseState( typeof( PlayerStateFire));
            StateNeedToBeChangedTo( typeof( PlayerStatePlantingBomb));
        }

        public void OnLowAmmo()
        {
            // In scope, low ammo returns straight to the scope base state, with no reload queue.
            if (_baseState == typeof(PlayerStateInScope))
            {
                ReloadInScope();
            }
            else
            {
                Reload();
            }
        }

        public void ProcessUnpressed(MessageInput.Type inputType)
        {            
            switch(inputType)
            {
                case MessageInput.Type.Fire:
                    StopFire();
                    SwitchToBaseState( true);
                    break;
            }
        }

        private void StopFire()
        {
            // The stop call is skipped when there is no controller or weapon controller. It is
            // also skipped when a weapon with ammo capacity is empty and has no overheat time. For
            // example, capacity 30, ammo 0 and overheat_time 0 return without calling Fire(false).
            if (GetPlayerController() == null
                || GetPlayerController().WeaponController == null
                || (GetPlayerController().WeaponController.CurrentWeapon.ammoCapacity > 0
                    && GetPlayerController().WeaponController.GetCurrentWeaponAmmo() <= 0
                    && GetPlayerController().WeaponController.CurrentWeapon.overheat_time <= 0f))
            {
                return;
            }

            GetPlayerController().WeaponController.Fire(false);
        }

        private void SwitchToBaseState( bool requestBolting)
        {
            // Bolting queues are used only in sync PVP. Other missions always return straight to
            // the base state.
            if (PrototypeGame.Mission.IsSyncPVP)
            {
                if (requestBolting)
                {
                    if( _baseState == typeof( PlayerStateInScope))
                    {
                        // A weapon that breaks the scope on a shot leaves the scope, bolts in
                        // first person and re-enters the scope. Otherwise it bolts in the scoped
                        // bolt state.
                        if( GetPlayerController().WeaponController.CurrentWeapon.break_scope_on_shot)
                        {
                            StateNeedToBeChangedTo( typeof( PlayerStateTransitionTo1), typeof( PlayerStateBolt1), typeof( PlayerStateTransitionToS), _baseState);
                        }
                        else
                        {
                            StateNeedToBeChangedTo( typeof( PlayerStateBoltS));
                        }
                    }
                    if( _baseState == typeof( PlayerStateFirstPerson))
                    {
                        StateNeedToBeChangedTo( typeof( PlayerStateBolt1));
                    }
                }
                else
                {
                    StateNeedToBeChangedTo( _baseState);
                }
            }
            else
            {
                StateNeedToBeChangedTo( _baseState);
            }
        }

        private void Reload()
        {
            GetPlayerController().WeaponController.Fire( false);

            // Tells the third-person state to go back to first person on the next fire, because
            // the non-PVP reload below ends in third person.
            GetState<PlayerStateThirdPerson>().SetNextFireQueue( typeof( PlayerStateTransitionTo1), typeof( PlayerStateFirstPerson));

            if (PrototypeGame.Mission.IsSyncPVP)
            {
                if( _baseState == typeof( PlayerStateInScope))
                {
                    // From the scope, the reload is done in first person and the player then
                    // returns to the scope.
                    StateNeedToBeChangedTo( typeof( PlayerStateTransitionTo1), typeof( PlayerStateReload1), typeof( PlayerStateTransitionToS), typeof( PlayerStateInScope));
                }
                if( _baseState == typeof( PlayerStateFirstPerson))
                {
                    StateNeedToBeChangedTo( typeof( PlayerStateReload1), typeof( PlayerStateFirstPerson));
                }
            }
            else
            {
                // Outside sync PVP, the reload always goes through third person, whatever the base
                // state is.
                StateNeedToBeChangedTo( typeof( PlayerStateTransitionTo3), typeof( PlayerStateReload3), typeof( PlayerStateThirdPerson));
            }
        }

        private void ReloadInScope()
        {
            GetPlayerController().WeaponController.Fire(false);

            // Passing false skips the bolting queues, so this returns to the base state directly.
            SwitchToBaseState(false);
        }
    }
}
