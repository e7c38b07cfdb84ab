/*
 * Runs the aiming phase for a consumable throwable. On entry it swaps the hand to the consumable,
 * subscribes to input, movement, usable-weapon and bomb-planting messages, and asks
 * ConsumableWeaponController to start using _throwableType. Until that controller calls
 * onPrepareComplete, presses are ignored and no targets are offered. After that, every update
 * offers the hittable units in the current room, and tapping one, or pressing Fire with a LAW
 * rocket, moves to PlayerStateThrow. Most other presses leave through state chains that begin with
 * PlayerStateHideThrowable. SetThrowableType must be called before entry, as
 * PlayerStateThirdPerson and PlayerStateReload3 do.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
namespace Zenmetor.ContractKiller3
{
	public class PlayerStatePrepareToThrow : PlayerState,
		Message.ISubscriber,
			MessageBombPlantingStarted.ISubscriber,
			MessageInput.ISubscriber,
			MessagePlayerMoveToNode.ISubscriber,
			MessageUsableWeaponPressed.ISubscriber,
			PlayerStateProperty.IAbleToSwitchWeapon
	{
		/// <summary>
		/// Item kind being prepared; StartUsing reads it, and CheckForPressedThrowableType compares
		/// it to tell a repeat press from a switch to another type.
		/// </summary>
		private Zenmetor.ContractKiller3.Model.CountableItemType _throwableType;

		/// <summary>
		/// Set false by StartUsing and true only by onPrepareComplete; it gates input, target
		/// offers and ThrowTo.
		/// </summary>
		private bool _prepareComplete;

		public PlayerStatePrepareToThrow()
		{
		}

		/// <summary>
		/// Layer mask with only the KnifeArea layer's bit set, so the raycast in Throw hits
		/// colliders on that layer alone.
		/// </summary>
		private static int KNIFE_AREA_MASK = 1 << UnityEngine.LayerMask.NameToLayer("KnifeArea");

		public void SetThrowableType(Zenmetor.ContractKiller3.Model.CountableItemType throwableType)
		{
			_throwableType = throwableType;
		}

		/// <summary>
		/// Blocks switching while the throwable is still being readied.
		/// </summary>
		public override bool IsStateReadyToSwitch()
		{
			return _prepareComplete;
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			// Bomb activation is sent false here and only sent true again by onPrepareComplete.
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
			(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ChangeToConsumable();
			GameMessenger.Get<MessageInput>().Subscribe(this);
			GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
			GameMessenger.Get<MessageUsableWeaponPressed>().Subscribe(this);
			GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
			StartUsing();
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			// Re-sent each frame with the current flag, so targets appear as soon as preparation
			// finishes and stay offered while it holds.
			OfferTargets(_prepareComplete);
		}

		protected override void OnExit()
		{
			// Withdraws the offers before unsubscribing, so no unit plate stays active after
			// leaving.
			OfferTargets(false);
			GameMessenger.UnsubscribeFromAll(this);
			base.OnExit();
		}

		protected override void OnDestroy()
		{
			// Reuses OnExit so a destroyed state also withdraws targets and drops all of its
			// subscriptions.
			OnExit();
			base.OnDestroy();
		}

		public void OnPlayerMoveToNode(PlayerNode node)
		{
			MoveToNode(node);
		}

		public void OnBombPlantingStarted()
		{
			// Records this type as the planting state's base state before the switch is requested.
			this.GetState<PlayerStatePlantingBomb>().SetBaseState(typeof(PlayerStatePrepareToThrow));
			StateNeedToBeChangedTo(new System.Type[1]
			{
				typeof(PlayerStatePlantingBomb)
			});
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			// Presses are dropped until preparation completes, and releases are always ignored.
			if (IsStateReadyToSwitch() && pressed)
			{
				ProcessPressed(inputType);
			}
		}

		private void onPrepareComplete()
		{
			// Called back by ConsumableWeaponController once the throwable is ready; it re-enables
			// the bomb activation that OnEnter or a throwable press switched off.
			_prepareComplete = true;
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(true, true);
		}

		public void OnUsableWeaponPressed(Unit unit)
		{
			// A tap on an offered unit plate arrives here; ThrowTo ignores it until preparation is
			// complete.
			ThrowTo(unit);
		}

		private void SwitchToThirdPerson()
		{
			StateNeedToBeChangedTo(new System.Type[2]
			{
				typeof(PlayerStateHideThrowable),
				typeof(PlayerStateThirdPerson)
			});
		}

		/// <summary>
		/// Fire with a LAW rocket throws in place, while Crouch, ZoomingSwitch, UseLawRocket and
		/// SwitchWeapon leave through PlayerStateHideThrowable. Unlisted inputs do nothing.
		/// </summary>
		public void ProcessPressed(MessageInput.Type inputType)
		{
			switch (inputType)
			{
			case MessageInput.Type.UseFragGrenade:
				CheckForPressedThrowableType(Zenmetor.ContractKiller3.Model.CountableItemType.frag_grenade);
				break;
			case MessageInput.Type.UseEMPGrenade:
				CheckForPressedThrowableType(Zenmetor.ContractKiller3.Model.CountableItemType.emp_grenade);
				break;
			case MessageInput.Type.UseStickyGrenade:
				CheckForPressedThrowableType(Zenmetor.ContractKiller3.Model.CountableItemType.sticky_grenade);
				break;
			case MessageInput.Type.UseThrowingKnife:
				CheckForPressedThrowableType(Zenmetor.ContractKiller3.Model.CountableItemType.knife);
				break;
			case MessageInput.Type.Fire:
				ProcessFire();
				break;
			case MessageInput.Type.Crouch:
				SwitchToFirstPerson();
				break;
			case MessageInput.Type.UseLawRocket:
				SwitchToLawRocketScope();
				break;
			case MessageInput.Type.ZoomingSwitch:
				SwitchToScope();
				break;
			case MessageInput.Type.SwitchWeapon:
				SwitchToThirdPerson();
				break;
			}
		}

		private void StartUsing()
		{
			// Resetting the flag and withdrawing offers first means a type swap starts from an
			// unready hand. For example, swapping frag for knife hides the frag targets until the
			// knife is ready.
			_prepareComplete = false;
			OfferTargets(false);
			// The controller calls onPrepareComplete later, which flips the flag checked by
			// OfferTargets, OnInput and ThrowTo.
			GetPlayerController().ConsumableWeaponController.StartUsing(_throwableType, onPrepareComplete);
			UpdateHUD(_throwableType);
		}

		/// <summary>
		/// Offers the throwable in the hand on the plates of the room's units it can hit, whose tap
		/// throws it, or takes the offer back.
		/// </summary>
		private void OfferTargets(bool offer)
		{
			// Each lookup is guarded, so a missing controller, protagonist, current weapon or room
			// turns the call into a no-op.
			PlayerUnit player = GetPlayerController() != null ? GetPlayerController().Protagonist : null;
			ThrowableWeapon weapon = player != null ? GetPlayerController().ConsumableWeaponController.GetCurrentWeapon() : null;
			if (weapon == null || player.roomBehaviour.CurrentRoom == null)
				return;
			// Every active unit gets a call, true only when offering and the weapon can attack it,
			// so units out of reach have their plate part switched off too.
			foreach (Unit unit in player.roomBehaviour.CurrentRoom.UnitController.GetAllActiveUnits())
				weapon.SendMessageUnitPlatePart(offer && weapon.CanBeAttacked(unit), unit);
		}

		/// <summary>
		/// Types not listed, such as law_rocket, send no HUD state.
		/// </summary>
		private void UpdateHUD(Zenmetor.ContractKiller3.Model.CountableItemType throwableType)
		{
			switch (throwableType)
			{
			case Zenmetor.ContractKiller3.Model.CountableItemType.emp_grenade:
				GameMessenger.Get<MessageHUDState>().Send(HUDState.EMPGrenadeThrowing);
				break;
			case Zenmetor.ContractKiller3.Model.CountableItemType.frag_grenade:
				GameMessenger.Get<MessageHUDState>().Send(HUDState.FragGrenadeThrowing);
				break;
			case Zenmetor.ContractKiller3.Model.CountableItemType.sticky_grenade:
				GameMessenger.Get<MessageHUDState>().Send(HUDState.StickyGrenadeThrowing);
				break;
			case Zenmetor.ContractKiller3.Model.CountableItemType.knife:
				GameMessenger.Get<MessageHUDState>().Send(HUDState.KnifeThrowing);
				break;
			}
		}

		private void CheckForPressedThrowableType(Zenmetor.ContractKiller3.Model.CountableItemType pressedThrowableType)
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
			// Pressing the key of the throwable already held puts it away. Pressing another type
			// swaps to it only if Env.play.rules reports at least one; with zero, only the bomb
			// message above is sent.
			if (pressedThrowableType == _throwableType)
			{
				SwitchToThirdPerson();
			}
			else if (Env.play.rules.GetAmount(pressedThrowableType) > 0)
			{
				SwitchToNewThrowableType(pressedThrowableType);
			}
		}

		private void SwitchToFirstPerson()
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
			// Hides the throwable, passes through third person and the first-person transition,
			// then settles in PlayerStateFirstPerson.
			StateNeedToBeChangedTo(new System.Type[4]
			{
				typeof(PlayerStateHideThrowable),
				typeof(PlayerStateThirdPerson),
				typeof(PlayerStateTransitionTo1),
				typeof(PlayerStateFirstPerson)
			});
		}

		private void SwitchToFiring()
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
			// The base state of PlayerStateFire is set before the chain that ends in it is
			// requested.
			this.GetState<PlayerStateFire>().SetBaseState(typeof(PlayerStateFirstPerson));
			StateNeedToBeChangedTo(new System.Type[5]
			{
				typeof(PlayerStateHideThrowable),
				typeof(PlayerStateThirdPerson),
				typeof(PlayerStateTransitionTo1),
				typeof(PlayerStateFirstPerson),
				typeof(PlayerStateFire)
			});
		}

		private void SwitchToScope()
		{
			// Both scope paths send false for both arguments, unlike the first-person and firing
			// paths.
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
			StateNeedToBeChangedTo(new System.Type[4]
			{
				typeof(PlayerStateHideThrowable),
				typeof(PlayerStateThirdPerson),
				typeof(PlayerStateTransitionToS),
				typeof(PlayerStateInScope)
			});
		}

		private void SwitchToLawRocketScope()
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
			StateNeedToBeChangedTo(new System.Type[2]
			{
				typeof(PlayerStateHideThrowable),
				typeof(PlayerStateInLawRocketScope)
			});
		}

		private void SwitchToNewThrowableType(Zenmetor.ContractKiller3.Model.CountableItemType newThrowableType)
		{
			// Swaps in place without leaving the state: StartUsing restarts preparation for the
			// new type and updates the HUD.
			SetThrowableType(newThrowableType);
			StartUsing();
		}

		private void MoveToNode(PlayerNode node)
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
			// The target node is handed to PlayerStateMoveToNode before the change request.
			this.GetState<PlayerStateMoveToNode>().SetTargetNode(node);
			StateNeedToBeChangedTo(new System.Type[3]
			{
				typeof(PlayerStateHideThrowable),
				typeof(PlayerStateThirdPerson),
				typeof(PlayerStateMoveToNode)
			});
		}

		private void ProcessFire()
		{
			// Only a LAW rocket is thrown from here. Any other current consumable, or none, sends
			// Fire to the first-person firing chain.
			if (!(GetPlayerController().ConsumableWeaponController.GetCurrentWeapon() is LawRocketWeapon))
			{
				SwitchToFiring();
			}
			else
			{
				Throw();
			}
		}

		private void Throw()
		{
			Unit unit = null;
			RaycastHit hitInfo;
			float currentWeaponRange = GetPlayerController().ConsumableWeaponController.GetCurrentWeaponRange();
			// Casts along the main camera's forward ray, up to the current weapon's range, against
			// the KnifeArea layer only.
			if (Physics.Raycast(UnityEngine.Camera.main.transform.position, UnityEngine.Camera.main.transform.forward, out hitInfo, currentWeaponRange, KNIFE_AREA_MASK))
			{
				// The Unit is searched from the hit collider's transform upward, so a hit on a
				// child collider still finds its unit; with no hit, unit stays null.
				unit = NGUITools.FindInParents<Unit>(hitInfo.collider.transform);
			}
			ThrowTo(unit);
		}

		private void ThrowTo(Unit unit)
		{
			// Once prepared, a null unit still leads to a throw with no target set; before that,
			// the request is ignored.
			if (_prepareComplete)
			{
				// The target is set on PlayerStateThrow before the chain of throw, then third
				// person.
				this.GetState<PlayerStateThrow>().SetTargetUnit(unit);
				StateNeedToBeChangedTo(new System.Type[2]
				{
					typeof(PlayerStateThrow),
					typeof(PlayerStateThirdPerson)
				});
			}
		}
	}
}
