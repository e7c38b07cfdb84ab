/*
 * Times a reload from the current weapon's reloadTime and holds the state until that wait ends.
 * When entered from PlayerStateTransitionTo1, 1.7 seconds are taken off, counting the transition
 * as reload time. A 2.5-second reload then waits 0.8 seconds; from any other state it waits 2.5.
 * The finished event calls FinishReloading on the weapon and releases the state.
 */
using System;
namespace Zenmetor.ContractKiller3
{
	public class PlayerStateReload1 : PlayerState, Message.ISubscriber, MessageInput.ISubscriber
	{
		private bool _reloadFinished;

		private AOps.WaitForSecondsOperation _operation;

		public PlayerStateReload1()
		{
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			// Reset on every entry, so each new reload holds the state until its own wait ends.
			_reloadFinished = false;
			GameMessenger.Get<MessageInput>().Subscribe(this);
			float toFirstPersonStateTime = 1.7f;
			float reloadTimeDone = ((!(prevState is PlayerStateTransitionTo1)) ? 0f : toFirstPersonStateTime);
			float reloadTime = GetPlayerController().WeaponController.CurrentWeapon.reloadTime - reloadTimeDone;
			// The weapon is marked finished when the wait ends, and the timer gates
			// leaving this state.
			// The wait is tied to the protagonist object.
			_operation = new Zenmetor.ContractKiller3.AOps.WaitForSecondsOperation(reloadTime, GetPlayerController().Protagonist.gameObject);
			_operation.finished += OnReloadFinished;
			GetPlayerController().WeaponController.CurrentWeapon.StartReloading();
		}

		protected override void OnExit()
		{
			_operation.Cancel();
			GameMessenger.Get<MessageInput>().Unsubscribe(this);
			base.OnExit();
		}

		protected override void OnDestroy()
		{
			// Null-checked because destruction can happen before any OnEnter has created the wait.
			if (_operation != null)
			{
				_operation.Cancel();
			}
			GameMessenger.Get<MessageInput>().Unsubscribe(this);
			base.OnDestroy();
		}

		public override bool IsStateReadyToSwitch()
		{
			return _reloadFinished;
		}

		private void OnReloadFinished()
		{
			GetPlayerController().WeaponController.CurrentWeapon.FinishReloading();
			_reloadFinished = true;
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			if (pressed)
			{
				ProcessPressed(inputType);
			}
		}

		public void ProcessPressed(MessageInput.Type inputType)
		{
		}
	}
}
