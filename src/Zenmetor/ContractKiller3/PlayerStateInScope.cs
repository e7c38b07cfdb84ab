/*
 * Handles the player while aiming through a weapon scope. Input is mapped to queued state
 * sequences for firing, reloading, throwing, switching weapon or view, and moving to a node.
 * Semi-auto and charge weapons keep firing while Fire is held. If the state is entered with no
 * ammo, a reload is tried after the weapon's timeBeforeReloadOnScope delay. In sync PVP, losing
 * health forces the PlayerStateTransitionTo1 and PlayerStateFirstPerson path and plays a wound
 * effect. All exits go through StateNeedToBeChangedTo, and PlayerStateMachine carries them out
 * later.
 */
using Zenmetor.Actor;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayerStateInScope : PlayerState,
      Message.ISubscriber,
			MessageInput.ISubscriber,
			MessagePlayerMoveToNode.ISubscriber,
      MessageUnitHealthChanged.ISubscriber,
			PlayerStateProperty.IAbleToSwitchWeapon
	{
		/// <summary>
		/// True when the state was entered with no ammo left. It is cleared after the one delayed
		/// reload attempt.
		/// </summary>
		private bool _waitExitForReload;
		/// <summary>
		/// Counts down from the current weapon's timeBeforeReloadOnScope, read on entry.
		/// </summary>
		private float _timer;
    /// <summary>
    /// Protagonist hp at entry or at the last matching health message, used to detect damage.
    /// </summary>
    private float _lastKnownHP;


		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);

			GameMessenger.Get<MessageInput>().Subscribe(this);
			GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
      GameMessenger.Get<MessageUnitHealthChanged>().Subscribe(this);
      
			// For example, entering empty with timeBeforeReloadOnScope 0.5 tries a Reload about
			// half a second later, if CanReload allows it.
			_waitExitForReload = !GetPlayerController().WeaponController.CurrentWeapon.ammoProvider.AnyAmmoLeft();
			_timer = GetPlayerController().WeaponController.CurrentWeapon.timeBeforeReloadOnScope;
      _lastKnownHP = GetPlayerController().Protagonist.destructible.hp;
		}

		protected override void OnExit()
		{
			GameMessenger.UnsubscribeFromAll(this);
			if (GetPlayerController() != null)
			{
				GetPlayerController().PlaySound(PlayerSounds.Sound.ZoomOut);
			}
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
			// While Fire is held, semi-auto and charge weapons request Fire every frame. Other
			// fire types fire only on the press handled in ProcessPressed. Fire itself still
			// checks readiness and ammo.
			if (InputMessageActive(MessageInput.Type.Fire))
			{
				if (GetPlayerController().WeaponController.CurrentWeapon.fireType == Model.FireType.semiAuto ||
          GetPlayerController().WeaponController.CurrentWeapon.fireType == Model.FireType.charge)
				{
					Fire();
				}
			}

			if (_waitExitForReload)
			{
				_timer -= Time.deltaTime;
				if (_timer < 0)
				{
          // If CanReload is false when the timer expires, there is no retry, because the flag is
          // cleared either way.
          if (GetPlayerController().CanReload())
          {
            Reload();
          }

          _waitExitForReload = false;
        }
			}
		}

    #region MessagePlayerMoveToNode
    public void OnPlayerMoveToNode(PlayerNode node)
		{
			MoveToNode(node);
		}
		#endregion 
    
    #region MessageInput
    public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			// Releases are ignored. Held fire is read each frame through InputMessageActive
			// instead.
			if (pressed)
			{
				ProcessPressed(inputType);
			}
		}
		#endregion MessageInput

		public void ProcessPressed(MessageInput.Type inputType)
		{
			switch (inputType)
			{
				case MessageInput.Type.Crouch:
					SwitchToThirdPerson();
					break;
				case MessageInput.Type.UseThrowingKnife:
          if (GetPlayerController().CanThrow(Model.CountableItemType.knife))
          {
            PrepareToThrow(Model.CountableItemType.knife);
          }
          break;
        case MessageInput.Type.UseStickyGrenade:
          if (GetPlayerController().CanThrow(Model.CountableItemType.sticky_grenade))
          {
            PrepareToThrow(Model.CountableItemType.sticky_grenade);
          }
          break;
        case MessageInput.Type.UseLawRocket:
          if (GetPlayerController().CanThrow(Model.CountableItemType.law_rocket))
          {
            SwitchToLawRocketScope();
          }
          break;
        case MessageInput.Type.ZoomingSwitch:
					SwitchToFirstPerson();
					break;
				case MessageInput.Type.Fire:
					Fire();
					break;
				case MessageInput.Type.Reload:
          if (GetPlayerController().CanReload())
          {
            Reload();
          }
					break;
				case MessageInput.Type.SwitchWeapon:
					// PlayerStateInScope is recorded as the base state on the shared
					// PlayerStateTransitionTo1 instance before the three-state sequence is queued.
					GetState<PlayerStateTransitionTo1>().SetBaseState(typeof(PlayerStateInScope));
					StateNeedToBeChangedTo(new[] { typeof(PlayerStateTransitionTo1), typeof(PlayerStateChangeWeapon1), typeof(PlayerStateFirstPerson) });
					break;
			}
		}

		private void SwitchToFirstPerson()
		{
			GetState<PlayerStateTransitionTo1>().SetBaseState(typeof(PlayerStateInScope));
			StateNeedToBeChangedTo(new[] { typeof(PlayerStateTransitionTo1), typeof(PlayerStateFirstPerson) });
		}

		private void SwitchToThirdPerson()
		{
			StateNeedToBeChangedTo(new[] { typeof(PlayerStateTransitionTo3), typeof(PlayerStateThirdPerson) });
		}

		private void PrepareToThrow(Model.CountableItemType type)
		{
			GetState<PlayerStatePrepareToThrow>().SetThrowableType(type);
			StateNeedToBeChangedTo(new[] { typeof(PlayerStateTransitionTo3), typeof(PlayerStatePrepareToThrow) });
		}

		private void SwitchToLawRocketScope()
		{
			StateNeedToBeChangedTo(new[] { typeof(PlayerStateInLawRocketScope) });
		}

		private void Fire()
		{
			// Requests nothing unless shootingBehaviour reports isReadyToShot and the weapon has
			// ammo left.
			if (!GetPlayerController().Protagonist.shootingBehaviour.isReadyToShot ||
				  !GetPlayerController().WeaponController.CurrentWeapon.ammoProvider.AnyAmmoLeft())
			{
				return;
			}

			// PlayerStateFire is given this state as its base state before being queued.
			GetState<PlayerStateFire>().SetBaseState(typeof(PlayerStateInScope));
			StateNeedToBeChangedTo(new[] { typeof(PlayerStateFire) });
		}

		private void Reload()
		{
			// PlayerStateThirdPerson's next fire queue is set to come back through
			// PlayerStateTransitionToS into this scope state.
			GetState<PlayerStateThirdPerson>().SetNextFireQueue(new[] { typeof (PlayerStateTransitionToS), typeof(PlayerStateInScope) });
			// In sync PVP the reload returns straight to this state. Otherwise it ends in
			// PlayerStateThirdPerson.
			if (PrototypeGame.Mission.IsSyncPVP)
				StateNeedToBeChangedTo(new[] { typeof(PlayerStateTransitionTo1), typeof(PlayerStateReload1), typeof(PlayerStateTransitionToS),  typeof(PlayerStateInScope) });
			else
				StateNeedToBeChangedTo(new[] { typeof(PlayerStateTransitionTo3), typeof(PlayerStateReload3), typeof(PlayerStateThirdPerson) });
		}

		private void MoveToNode(PlayerNode node)
		{
			GetState<PlayerStateTransitionToRun>().SetTargetNode(node);
			StateNeedToBeChangedTo(new[] { typeof(PlayerStateTransitionToRun), typeof(PlayerStateRun) });
		}


    #region MessageUnitHealthChanged
    public void OnUnitHealthChanged(DestructibleActor actor)
    {
      // Reacts only in sync PVP and only to the player's own protagonist.
      if (PrototypeGame.Mission.IsSyncPVP && actor == GameplayController.PlayerController.Protagonist )
      {
        // Only a drop to a nonzero hp counts. For example, 100 to 80 triggers, 20 to 0 does not,
        // and a rise does not.
        if (actor.destructible.hp != 0 && _lastKnownHP > actor.destructible.hp)
        {
          SwitchToFirstPerson();
          (GameplayController.PlayerController.Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.Wound();
        }
        // Updated on every matching message, so the next comparison is made against the latest hp.
        _lastKnownHP = GetPlayerController().Protagonist.destructible.hp;
      }
    }
    #endregion MessageUnitHealthChanged
  }	
}
