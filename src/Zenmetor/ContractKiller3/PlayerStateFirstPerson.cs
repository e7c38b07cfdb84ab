/*
 * The first-person idle state, from which the player fires, reloads, throws, scopes, changes
 * weapon, crouches or moves. Entering idles the first-person weapon, subscribes to input, move,
 * bomb and health messages, enables bomb activation, and requests a reload at once if the weapon
 * is empty. Pressed inputs go through ProcessPressed, which picks a state queue for each action.
 * OnUpdate re-requests firing while fire is held, for single and charge weapons. In sync PVP
 * missions, a drop in the protagonist's health plays a wound animation on the first-person weapon.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class PlayerStateFirstPerson : PlayerState,
        MessageInput.ISubscriber,
        MessagePlayerMoveToNode.ISubscriber,
        PlayerStateProperty.IAbleToSwitchWeapon,
        MessageBombPlantingStarted.ISubscriber,
        MessageUnitHealthChanged.ISubscriber
    {
        /// <summary>
        /// The last HP seen, starting at -1. The health handler compares new values against it to
        /// detect drops.
        /// </summary>
        float _lastKnownHP = -1f;
        public PlayerStateFirstPerson()
        {
            
        }

        protected override void OnEnter( PlayerState prevState)
        {
            base.OnEnter( prevState);

            (GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.IdleWeapon();
            GameMessenger.Get<MessageInput>().Subscribe(this);
            GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
            GameMessenger.Get<MessageUnitHealthChanged>().Subscribe(this);

            // Bomb activation is enabled while in this state. The transition helpers below each
            // send the same message with false first.
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send( true, true);

            // An empty weapon triggers a reload request during entry.
            ReloadIfNeeded();

            // Captured on entry, so the first health message is compared against the HP the player
            // had when entering.
            _lastKnownHP = GetPlayerController().Protagonist.destructible.hp;
        }

        protected override void OnExit()
        {
            // unsubscribe everything
            GameMessenger.UnsubscribeFromAll( this);

            base.OnExit();
        }

        protected override void OnDestroy()
        {
            OnExit();
            base.OnDestroy();
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Holding fire retries Fire every frame for single and charge fire types. Other fire
            // types start firing only from the pressed message, after which PlayerStateFire keeps
            // them going.
            if (InputMessageActive(MessageInput.Type.Fire))
            {
                if (GetPlayerController().WeaponController.CurrentWeapon.fireType == Model.FireType.single || GetPlayerController().WeaponController.CurrentWeapon.fireType == Model.FireType.charge)
                {
                    Fire();
                }
            }
        }

        private void ReloadIfNeeded()
        {
            if (!GetPlayerController().WeaponController.CurrentWeapon.ammoProvider.AnyAmmoLeft())
            {
                Reload();
            }
        }

        public void OnPlayerMoveToNode( PlayerNode node)
        {
            OnMoveToNode( node);
        }

        public void OnBombPlantingStarted()
        {
            // The planting state is told to come back to first person when it ends.
            GetState<PlayerStatePlantingBomb>().SetBaseState( typeof( PlayerStateFirstPerson));
            StateNeedToBeChangedTo( typeof( PlayerStatePlantingBomb));
        }

        public void OnInput( MessageInput.Type inputType, bool pressed)
        {
            if( pressed == true)
                ProcessPressed(inputType);
        }
        
        public void OnUnitHealthChanged(DestructibleActor actor)
        {
            if (PrototypeGame.Mission.IsSyncPVP && actor==GameplayController.PlayerController.Protagonist)
            {
                // A wound plays only when HP dropped and did not reach zero. For example, 100 to
                // 80 plays it, while 80 to 0 and 80 to 100 do not. The stored HP is updated in
                // every case.
                if (actor.destructible.hp != 0f && _lastKnownHP > actor.destructible.hp)
                {
                    (GameplayController.PlayerController.Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.Wound();
                }
                _lastKnownHP = GetPlayerController().Protagonist.destructible.hp;
            }
        }

        public void ProcessPressed(MessageInput.Type inputType)
        {
            switch(inputType)
            {
                case MessageInput.Type.UseFragGrenade:
                    // Each grenade and knife input checks CanThrow for its own item type before
                    // preparing the throw, so inputs for items that can't be thrown do nothing.
                    if( GetPlayerController().CanThrow(CountableItemType.frag_grenade))
                    {
                        PrepareToThrow( CountableItemType.frag_grenade);
                    }
                    break;
                case MessageInput.Type.UseEMPGrenade:
                    if( GetPlayerController().CanThrow(CountableItemType.emp_grenade))
                    {
                        PrepareToThrow( CountableItemType.emp_grenade);
                    }
                    break;
                case MessageInput.Type.UseStickyGrenade:
                    if( GetPlayerController().CanThrow(CountableItemType.sticky_grenade))
                    {
                        PrepareToThrow( CountableItemType.sticky_grenade);
                    }
                    break;
                case MessageInput.Type.UseThrowingKnife:
                    if( GetPlayerController().CanThrow(CountableItemType.knife))
                    {
                        PrepareToThrow( CountableItemType.knife);
                    }
                    break;      
                case MessageInput.Type.UseLawRocket:
                    // The LAW rocket goes to its scope state instead of the throw-preparation
                    // queue.
                    if (GetPlayerController().CanThrow(CountableItemType.law_rocket))
                    {
                        SwitchToLawRocketScope();
                    }
                    break;        
                case MessageInput.Type.Crouch:
                    SwitchToThirdPerson();
                    break;
                case MessageInput.Type.Fire:
                    Fire();
                    break;
                case MessageInput.Type.Reload:
                    // A manual reload happens only when the controller allows it. The automatic
                    // reload in ReloadIfNeeded skips this check.
                    if( GetPlayerController().CanReload())
                    {
                        Reload();
                    }
                    break;
                case MessageInput.Type.ZoomingSwitch:
                    SwitchToScope();
                    break;
                case MessageInput.Type.SwitchWeapon:
                    // The weapon change state runs, then the player returns to first person.
                    StateNeedToBeChangedTo( typeof( PlayerStateChangeWeapon1), typeof( PlayerStateFirstPerson));
                    break;
            }
        }
        
        private void SwitchToThirdPerson()
        {
            // Crouch leaves first person through the transition into the third-person state.
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send( false, true);
            StateNeedToBeChangedTo( typeof( PlayerStateTransitionTo3), typeof( PlayerStateThirdPerson));
        }
        
        private void PrepareToThrow(CountableItemType type)
        {
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send( false, true);
            // The throwable type is set before the queue is requested, so the prepare state knows
            // which item to throw.
            GetState<PlayerStatePrepareToThrow>().SetThrowableType(type);
            StateNeedToBeChangedTo( typeof( PlayerStateTransitionTo3), typeof( PlayerStatePrepareToThrow));
        }
        
        private void SwitchToScope()
        {
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send( false, false);
            StateNeedToBeChangedTo( typeof( PlayerStateTransitionToS), typeof( PlayerStateInScope));
        }

        private void SwitchToLawRocketScope()
        {
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send( false, false);
            StateNeedToBeChangedTo( typeof( PlayerStateInLawRocketScope));
        }
        
        private void Fire()
        {
            // When the weapon isn't ready, no state change is made. While fire is held, OnUpdate
            // tries again next frame for single and charge weapons.
            if( !GetPlayerController().Protagonist.shootingBehaviour.isReadyToShot)
            {
                return;
            }
            // The fire state comes back to first person once fire is released.
            GetState<PlayerStateFire>().SetBaseState( typeof( PlayerStateFirstPerson));
            StateNeedToBeChangedTo( typeof( PlayerStateFire));
        }
        
        private void Reload()
        {
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send( false, true);
            // Tells the third-person state to return to first person on the next fire, because the
            // non-PVP reload below ends in third person.
            GetState<PlayerStateThirdPerson>().SetNextFireQueue( typeof( PlayerStateTransitionTo1), typeof( PlayerStateFirstPerson));
            if (PrototypeGame.Mission.IsSyncPVP)
            {
                StateNeedToBeChangedTo( typeof( PlayerStateReload1), typeof( PlayerStateFirstPerson));
            }
            else
            {
				StateNeedToBeChangedTo( typeof( PlayerStateTransitionTo3), typeof( PlayerStateReload3), typeof( PlayerStateThirdPerson));
            }
        }
        
        private void OnMoveToNode( PlayerNode node)
        {
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send( false, false);
            // The target node must be set before the transition-to-run state is queued.
            GetState<PlayerStateTransitionToRun>().SetTargetNode( node);
            StateNeedToBeChangedTo( typeof( PlayerStateTransitionToRun), typeof( PlayerStateRun));
        }
    }
}
