/*
 * Acts as the idle third-person state that most action chains return to. Entering shows the
 * weapon, hands camera control to the player, picks the HUD state by whether the mission is sync
 * PvP, and allows bomb activation. It also forces a reload when the weapon is empty, or resumes
 * firing when Fire is still active. Each press is mapped to a chain of states. Exit drops all
 * subscriptions, stops reaction checks and clears the queued fire chain.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.Model;
namespace Zenmetor.ContractKiller3
{
	public class PlayerStateThirdPerson : PlayerState,
		Message.ISubscriber,
			MessageBombPlantingStarted.ISubscriber,
			MessageInput.ISubscriber,
			MessagePlayerMoveToNode.ISubscriber,
			PlayerStateProperty.IAbleToSwitchWeapon
	{
		/// <summary>
		/// Optional chain used in place of Fire when the state is entered with Fire active; set by
		/// SetNextFireQueue and cleared after one use or on exit.
		/// </summary>
		private Type[] _nextFireQueue;

		public PlayerStateThirdPerson()
		{
		}

		public void SetNextFireQueue(params Type[] states)
		{
			_nextFireQueue = states;
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			(GetPlayerController().Protagonist.weaponBehaviour.weapon as PlayerWeapon).gameObject.SetActive(true);
			GameMessenger.Get<MessagePlayerMoving>().Send(false);
			GameMessenger.Get<MessagePlayerControllCamera>().Send(true);
			GameMessenger.Get<MessageInput>().Subscribe(this);
			GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
			GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
			if (PrototypeGame.Mission.IsSyncPVP)
			{
				GameMessenger.Get<MessageHUDState>().Send(HUDState.NormalSyncPvP);
			}
			else
			{
				GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);
			}
			// Runs after the subscriptions and HUD setup, and may request another state straight
			// away.
			ReloadOrStartFireIfNeeded();
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(true, true);
			GetPlayerController().Protagonist.reactionBehaviour.StartCheckReaction();
		}

		protected override void OnExit()
		{
			GameMessenger.UnsubscribeFromAll(this);
			// Reaction checks are only stopped when both the controller and the protagonist are
			// non-null.
			if (GetPlayerController() != null && GetPlayerController().Protagonist != null)
			{
				GetPlayerController().Protagonist.reactionBehaviour.StopCheckReaction();
			}
			_nextFireQueue = null;
			base.OnExit();
		}

		protected override void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
			base.OnDestroy();
		}

		public void OnPlayerMoveToNode(PlayerNode node)
		{
			MoveToNode(node);
		}

		public void OnBombPlantingStarted()
		{
			StateNeedToBeChangedTo(new Type[1]
			{
				typeof(PlayerStatePlantingBomb)
			});
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			if (pressed)
			{
				ProcessPressed(inputType);
			}
		}

		private void ReloadOrStartFireIfNeeded()
		{
			// An empty weapon takes priority: reload, then return here, even when Fire is active.
			if (!GetPlayerController().WeaponController.CurrentWeapon.ammoProvider.AnyAmmoLeft())
			{
				StateNeedToBeChangedTo(new Type[2]
				{
					typeof(PlayerStateReload3),
					typeof(PlayerStateThirdPerson)
				});
			}
			else if (InputMessageActive(MessageInput.Type.Fire))
			{
				// A queued chain is used once and then cleared, so the next entry with Fire active
				// falls back to Fire.
				if (_nextFireQueue != null)
				{
					GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
					StateNeedToBeChangedTo(_nextFireQueue);
					_nextFireQueue = null;
				}
				else
				{
					Fire();
				}
			}
		}

		public void ProcessPressed(MessageInput.Type inputType)
		{
			switch (inputType)
			{
			case MessageInput.Type.UseFragGrenade:
			case MessageInput.Type.UseEMPGrenade:
			case MessageInput.Type.UseThrowingKnife:
			case MessageInput.Type.UseStickyGrenade:
				// CanThrow gates the press; when it returns false, nothing happens.
				if (GetPlayerController().CanThrow(InputToCountable(inputType)))
				{
					PrepareToThrow(InputToCountable(inputType));
				}
				break;
			case MessageInput.Type.UseLawRocket:
				// Same gate as in PlayerStateReload3: not stand-on-shooting and a passing
				// law_rocket CanThrow check.
				if (!(GetPlayerController().Protagonist.crouchingBehaviour as PlayerCrouchingBehaviour).IsStandOnShooting)
				{
					if (GetPlayerController().CanThrow(Zenmetor.ContractKiller3.Model.CountableItemType.law_rocket))
					{
						SwitchToLawRocketScope();
					}
				}
				break;
			case MessageInput.Type.Crouch:
				SwitchToFirstPerson();
				break;
			case MessageInput.Type.Fire:
				Fire();
				break;
			case MessageInput.Type.Reload:
				// Reloads only when CanReload allows; the reload runs in PlayerStateReload3 and
				// then comes back here.
				if (GetPlayerController().CanReload())
				{
					Reload();
				}
				break;
			case MessageInput.Type.ZoomingSwitch:
				SwitchToScope();
				break;
			case MessageInput.Type.SwitchWeapon:
				// A weapon change goes through PlayerStateChangeWeapon3 and returns to third
				// person.
				StateNeedToBeChangedTo(new Type[2]
				{
					typeof(PlayerStateChangeWeapon3),
					typeof(PlayerStateThirdPerson)
				});
				break;
			}
		}

		private Zenmetor.ContractKiller3.Model.CountableItemType InputToCountable(MessageInput.Type input)
		{
			switch (input)
			{
			case MessageInput.Type.UseEMPGrenade:
				return Zenmetor.ContractKiller3.Model.CountableItemType.emp_grenade;
			case MessageInput.Type.UseFragGrenade:
				return Zenmetor.ContractKiller3.Model.CountableItemType.frag_grenade;
			case MessageInput.Type.UseStickyGrenade:
				return Zenmetor.ContractKiller3.Model.CountableItemType.sticky_grenade;
			case MessageInput.Type.UseThrowingKnife:
				return Zenmetor.ContractKiller3.Model.CountableItemType.knife;
			default:
				throw new ArgumentOutOfRangeException("Specified input cannot be mapped to a Countable.");
			}
		}

		private void SwitchToFirstPerson()
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
			StateNeedToBeChangedTo(new Type[2]
			{
				typeof(PlayerStateTransitionTo1),
				typeof(PlayerStateFirstPerson)
			});
		}

		private void PrepareToThrow(Zenmetor.ContractKiller3.Model.CountableItemType throwableType)
		{
			// Bomb activation is switched off before PlayerStatePrepareToThrow takes over; that
			// state switches it back on once the throwable is ready.
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
			this.GetState<PlayerStatePrepareToThrow>().SetThrowableType(throwableType);
			StateNeedToBeChangedTo(new Type[1]
			{
				typeof(PlayerStatePrepareToThrow)
			});
		}

		private void SwitchToScope()
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
			StateNeedToBeChangedTo(new Type[2]
			{
				typeof(PlayerStateTransitionToS),
				typeof(PlayerStateInScope)
			});
		}

		private void SwitchToLawRocketScope()
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
			StateNeedToBeChangedTo(new Type[1]
			{
				typeof(PlayerStateInLawRocketScope)
			});
		}

		private void Fire()
		{
			// Sniper weapons go into scope instead. Any other type goes through the first-person
			// transition to PlayerStateFire, with first person set as its base state.
			if (GetPlayerController().WeaponController.CurrentWeapon.type != WeaponType.Sniper)
			{
				GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
				this.GetState<PlayerStateFire>().SetBaseState(typeof(PlayerStateFirstPerson));
				StateNeedToBeChangedTo(new Type[2]
				{
					typeof(PlayerStateTransitionTo1),
					typeof(PlayerStateFire)
				});
			}
			else
			{
				SwitchToScope();
			}
		}

		private void Reload()
		{
			StateNeedToBeChangedTo(new Type[2]
			{
				typeof(PlayerStateReload3),
				typeof(PlayerStateThirdPerson)
			});
		}

		private void MoveToNode(PlayerNode node)
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
			this.GetState<PlayerStateMoveToNode>().SetTargetNode(node);
			// Passes through PlayerStateWaitForAnimation before moving, whereas
			// PlayerStatePrepareToThrow hides the throwable first.
			StateNeedToBeChangedTo(new Type[2]
			{
				typeof(PlayerStateWaitForAnimation),
				typeof(PlayerStateMoveToNode)
			});
		}

		private void PlaceToCurrentNode()
		{
			// Pins XZ to the current node's position and forward rotation, while Y stays driven by
			// physics.
			PlayerNode playerNode = GetPlayerController().Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
			GetPlayerController().Protagonist.rootMotion.SetXZModeFixedPoint(playerNode.transform.position, playerNode.NodeForwardRotation);
			GetPlayerController().Protagonist.rootMotion.SetYModePhysics();
		}

		private void InterruptBombPlanting()
		{
			GameMessenger.Get<MessageBombPlantingInterrupted>().Send();
		}
	}
}
