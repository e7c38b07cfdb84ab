/*
 * Runs a third-person reload through PlayerController.Reload and holds the state until its
 * callback fires. During the reload, root motion is driven by animation on XZ and by physics on Y,
 * and bomb activation is allowed. Throwable, LAW rocket and weapon-switch presses, bomb planting
 * and moving to a node interrupt the reload instead of waiting for it. Each of these goes through
 * AbortReload before the next state is requested.
 */
using System;
namespace Zenmetor.ContractKiller3
{
	public class PlayerStateReload3 : PlayerInterruptibleState,
		Message.ISubscriber,
			MessageBombPlantingStarted.ISubscriber,
			MessageInput.ISubscriber
	{
		/// <summary>
		/// Raised by the reload callback or by AbortReload, and returned by IsStateReadyToSwitch.
		/// </summary>
		private bool _reloadFinished;

		public PlayerStateReload3()
		{
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			_reloadFinished = false;
			GameMessenger.Get<MessageInput>().Subscribe(this);
			GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
			GetPlayerController().Reload(OnReloadFinished);
			GetPlayerController().Protagonist.rootMotion.SetXZModeAnimation();
			GetPlayerController().Protagonist.rootMotion.SetYModePhysics();
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(true, true);
		}

		protected override void OnExit()
		{
			GameMessenger.Get<MessageInput>().Unsubscribe(this);
			GameMessenger.Get<MessageBombPlantingStarted>().Unsubscribe(this);
			base.OnExit();
		}

		protected override void OnDestroy()
		{
			GameMessenger.Get<MessageInput>().Unsubscribe(this);
			GameMessenger.Get<MessageBombPlantingStarted>().Unsubscribe(this);
			base.OnDestroy();
		}

		public override bool IsStateReadyToSwitch()
		{
			return _reloadFinished;
		}

		private void OnReloadFinished()
		{
			_reloadFinished = true;
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			if (pressed)
			{
				ProcessPressed(inputType);
			}
		}

		public void OnBombPlantingStarted()
		{
			Interruption = true;
			AbortReload();
			StateNeedToBeChangedTo(new System.Type[1]
			{
				typeof(PlayerStatePlantingBomb)
			});
		}

		public void ProcessPressed(MessageInput.Type inputType)
		{
			switch (inputType)
			{
			case MessageInput.Type.UseFragGrenade:
			case MessageInput.Type.UseEMPGrenade:
			case MessageInput.Type.UseThrowingKnife:
			case MessageInput.Type.UseStickyGrenade:
				// InputToCountable is only reached for the four throwable inputs in these cases,
				// so its default branch is not hit from here.
				if (GetPlayerController().CanThrow(InputToCountable(inputType)))
				{
					PrepareToThrow(InputToCountable(inputType));
				}
				break;
			case MessageInput.Type.UseLawRocket:
				// The LAW rocket needs the crouching behaviour not to be in stand-on-shooting and
				// a passing law_rocket CanThrow check; otherwise the press is ignored and the
				// reload continues.
				if (!(GetPlayerController().Protagonist.crouchingBehaviour as PlayerCrouchingBehaviour).IsStandOnShooting)
				{
					if (GetPlayerController().CanThrow(Zenmetor.ContractKiller3.Model.CountableItemType.law_rocket))
					{
						SwitchToLawRocketScope();
					}
				}
				break;
			case MessageInput.Type.SwitchWeapon:
				SwitchWeapons();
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

		private void PrepareToThrow(Zenmetor.ContractKiller3.Model.CountableItemType throwableType)
		{
			// Aborting first marks the reload finished, so the state is ready to switch when the
			// request is made.
			AbortReload();
			this.GetState<PlayerStatePrepareToThrow>().SetThrowableType(throwableType);
			StateNeedToBeChangedTo(new System.Type[1]
			{
				typeof(PlayerStatePrepareToThrow)
			});
		}

		private void SwitchToLawRocketScope()
		{
			AbortReload();
			StateNeedToBeChangedTo(new System.Type[1]
			{
				typeof(PlayerStateInLawRocketScope)
			});
		}

		private void SwitchWeapons()
		{
			AbortReload();
			StateNeedToBeChangedTo(new System.Type[2]
			{
				typeof(PlayerStateChangeWeapon3),
				typeof(PlayerStateThirdPerson)
			});
		}

		/// <summary>
		/// Override that supplies the move-to-node chain for PlayerInterruptibleState: third
		/// person, then PlayerStateMoveToNode.
		/// </summary>
		protected override System.Collections.Generic.IEnumerable<System.Type> GetStatesToSwitchToMoveToNode()
		{
			return new System.Type[2]
			{
				typeof(PlayerStateThirdPerson),
				typeof(PlayerStateMoveToNode)
			};
		}

		protected override void OnPlayerMoveToNodeEvent()
		{
			// Aborts the reload on the move-to-node event, so an unfinished reload does not hold
			// the state.
			AbortReload();
		}

		private void AbortReload()
		{
			// Stops the reload in the controller, then raises _reloadFinished so
			// IsStateReadyToSwitch allows leaving, and sets Interruption.
			GetPlayerController().AbortReload();
			_reloadFinished = true;
			Interruption = true;
		}
	}
}
