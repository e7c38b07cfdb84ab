/*
 * Player state that plays the switch into first person. Entering announces the FirstPerson view
 * change, turns bomb activation off and listens for weapon-appearance, view-transition and input
 * messages until exit. When the weapon appearance starts, the weapon moves to the first-person rig
 * and either zooms out, for a scope base state or a PlayerStateBoltS predecessor, or plays the
 * normal appearance; MessageStopWeaponAppearance is sent when that finishes. A Fire press during
 * the transition requests PlayerStateFire, or the scope states for a sniper weapon, and only the
 * first press counts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class PlayerStateTransitionTo1 : PlayerStateTransition,
		Message.ISubscriber,
		MessageInput.ISubscriber,
		MessageStartWeaponAppearance.ISubscriber,
		MessageViewTransitionAnimationEvent.ISubscriber
	{
		/// <summary>
		/// Set through SetBaseState before entry; OnExit clears it, so a later entry without it
		/// takes the AppearWeapon path unless the previous state is PlayerStateBoltS.
		/// </summary>
		private Type _baseState;
		/// <summary>
		/// Limits the Fire handling to one press per entry.
		/// </summary>
		private bool _buttonsPressed;

		public PlayerStateTransitionTo1()
		{
		}

		public void SetBaseState(Type baseState)
		{
			_baseState = baseState;
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			_buttonsPressed = false;
			GameMessenger.Get<MessageStartWeaponAppearance>().Subscribe(this);
			GameMessenger.Get<MessageViewTransitionAnimationEvent>().Subscribe(this);
			GameMessenger.Get<MessageInput>().Subscribe(this);

			GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.FirstPerson);
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
		}

		protected override void OnExit()
		{
			_baseState = null;
			GameMessenger.Get<MessageStartWeaponAppearance>().Unsubscribe(this);
			GameMessenger.Get<MessageViewTransitionAnimationEvent>().Unsubscribe(this);
			GameMessenger.Get<MessageInput>().Unsubscribe(this);

			base.OnExit();
		}

		/// <summary>
		/// Unsubscribes directly, without running OnExit, in case the state is destroyed while
		/// still listening.
		/// </summary>
		protected override void OnDestroy()
		{
			GameMessenger.Get<MessageStartWeaponAppearance>().Unsubscribe(this);
			GameMessenger.Get<MessageViewTransitionAnimationEvent>().Unsubscribe(this);
			GameMessenger.Get<MessageInput>().Unsubscribe(this);
			base.OnDestroy();
		}

		public void OnStartWeaponAppearance()
		{
			(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToFirstPerson();

			// Coming from the scope or PlayerStateBoltS uses the zoom-out animation; all other
			// entries use the plain appearance.
			if (_baseState == typeof(PlayerStateInScope) || _prevState is PlayerStateBoltS)
			{
				(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.ZoomOut(OnWeaponAppearanceEnded);
			}
			else
			{
				(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.AppearWeapon(OnWeaponAppearanceEnded);
			}
		}

		public void OnViewTransitionAnimationEvent(ViewTransitionEvents animationEvent)
		{
			// Only the unhide event stands the player up out of cover; other events are ignored
			// here.
			if (animationEvent == ViewTransitionEvents.ThirdToFirstPlayerUnhideInCover)
			{
				GetPlayerController().HideInCover(false);
				GetPlayerController().PlaySound(PlayerSounds.Sound.StandUp);
			}
		}

		private void OnWeaponAppearanceEnded()
		{
			GameMessenger.Get<MessageStopWeaponAppearance>().Send();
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

			// Non-sniper weapons fire straight away with first person as the base state to return
			// to.
			if (GetPlayerController().WeaponController.CurrentWeapon.type != Zenmetor.ContractKiller3.Model.WeaponType.Sniper)
			{
				GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
				GetState<PlayerStateFire>().SetBaseState(typeof(PlayerStateFirstPerson));
				StateNeedToBeChangedTo(typeof(PlayerStateFire));
			}
			else
			{
				SwitchToScope();
			}
		}

		/// <summary>
		/// Sends the bomb flag with false as its second argument, unlike the fire path, then queues
		/// the scope transition followed by the in-scope state.
		/// </summary>
		private void SwitchToScope()
		{
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
			StateNeedToBeChangedTo(new[] { typeof(PlayerStateTransitionToS), typeof(PlayerStateInScope) });
		}
	}
}
