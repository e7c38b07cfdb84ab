/*
 * Player state that plays the zoom into the scope. Entering stands the player up from cover, plays
 * the zoom-in sound, announces the FirstPersonZooming view, disables bomb activation and listens
 * for weapon-disappearance and input messages until exit. When the disappearance starts, the
 * first-person weapon zooms in and MessageStopWeaponDisappearance is sent when that finishes. The
 * first Fire press requests PlayerStateFire with the scope as the state to return to.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class PlayerStateTransitionToS : PlayerStateTransition,
		Message.ISubscriber,
		MessageInput.ISubscriber,
		MessageStartWeaponDisappearance.ISubscriber
	{
		/// <summary>
		/// Limits the Fire handling to one press per entry.
		/// </summary>
		private bool _buttonsPressed;

		public PlayerStateTransitionToS()
		{
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			_buttonsPressed = false;

			GameMessenger.Get<MessageStartWeaponDisappearance>().Subscribe(this);
			GameMessenger.Get<MessageInput>().Subscribe(this);

			GetPlayerController().HideInCover(false);
			GetPlayerController().PlaySound(PlayerSounds.Sound.ZoomIn);

			GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.FirstPersonZooming);
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
		}

		protected override void OnExit()
		{
			GameMessenger.Get<MessageStartWeaponDisappearance>().Unsubscribe(this);
			GameMessenger.Get<MessageInput>().Unsubscribe(this);

			base.OnExit();
		}

		protected override void OnDestroy()
		{
			// Destroy runs the full OnExit before the base teardown.
			OnExit();
			base.OnDestroy();
		}

		/// <summary>
		/// The zoom-in animation stands in for the disappearance; its callback sends the stop
		/// message.
		/// </summary>
		public void OnStartWeaponDisappearance()
		{
			(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.ZoomIn(OnStopWeaponDisappearance);
		}

		private void OnStopWeaponDisappearance()
		{
			GameMessenger.Get<MessageStopWeaponDisappearance>().Send();
		}

		/// <summary>
		/// States listed for a move-to-node switch, in this order.
		/// </summary>
		protected override IEnumerable<Type> GetStatesToSwitchToMoveToNode()
		{
			return new[] {
				typeof(PlayerStateFirstPerson),
				typeof(PlayerStateTransitionToRun),
				typeof(PlayerStateRun),
			};
		}

		protected override void OnPlayerMoveToNodeEvent()
		{
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			// Input is ignored entirely in sync PVP missions.
			if (PrototypeGame.Mission.IsSyncPVP)
				return;

			if (pressed)
			{
				ProcessPressed(inputType);
			}
		}

		public void ProcessPressed(MessageInput.Type inputType)
		{
			switch (inputType)
			{
				case MessageInput.Type.Fire:
					Fire();
					break;
			}
		}

		void Fire()
		{
			if (_buttonsPressed)
				return;

			_buttonsPressed = true;

			// Bomb activation is signalled with true as the second argument before the fire state
			// is queued.
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
			GetState<PlayerStateFire>().SetBaseState(typeof(PlayerStateInScope));
			StateNeedToBeChangedTo(typeof(PlayerStateFire));
		}
	}
}
