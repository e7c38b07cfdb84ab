/*
 * Player state that plays the switch back to third person. Entering announces the ThirdPerson view
 * change, turns bomb activation off and listens for weapon-disappearance and view-transition
 * messages until exit. When the disappearance starts, the first-person weapon is hidden, then
 * reattached to the third-person rig before MessageStopWeaponDisappearance is sent. Either
 * return-path animation event puts the player back in cover with the sit-down sound.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class PlayerStateTransitionTo3 : PlayerStateTransition,
		Message.ISubscriber,
		MessageStartWeaponDisappearance.ISubscriber,
		MessageViewTransitionAnimationEvent.ISubscriber
	{
		public PlayerStateTransitionTo3()
		{
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			GameMessenger.Get<MessageViewTransitionAnimationEvent>().Subscribe(this);
			GameMessenger.Get<MessageStartWeaponDisappearance>().Subscribe(this);

			GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.ThirdPerson);
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, true);
		}

		protected override void OnExit()
		{
			GameMessenger.Get<MessageViewTransitionAnimationEvent>().Unsubscribe(this);
			GameMessenger.Get<MessageStartWeaponDisappearance>().Unsubscribe(this);
			base.OnExit();
		}

		protected override void OnDestroy()
		{
			// Destroy runs the full OnExit, including base.OnExit, before the base teardown.
			OnExit();
			base.OnDestroy();
		}

		public void OnStartWeaponDisappearance()
		{
			(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.DissapearWeapon(OnFirstPersonWeaponDissappeared);
		}

		/// <summary>
		/// The weapon is reattached before the stop message goes out, so listeners of that message
		/// see the third-person weapon.
		/// </summary>
		public void OnFirstPersonWeaponDissappeared()
		{
			(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();
			GameMessenger.Get<MessageStopWeaponDisappearance>().Send();
		}

		/// <summary>
		/// The scope's and the first person's way back (ScopeToThirdPlayerAppearance and
		/// FirstToThirdPlayerHideInCover) trigger the same actions.
		/// </summary>
		public void OnViewTransitionAnimationEvent(ViewTransitionEvents animationEvent)
		{
			if (animationEvent == ViewTransitionEvents.ScopeToThirdPlayerAppearance)
			{
				GetPlayerController().HideInCover(true);
				GetPlayerController().PlaySound(PlayerSounds.Sound.SitDown);
			}
			if (animationEvent == ViewTransitionEvents.FirstToThirdPlayerHideInCover)
			{
				GetPlayerController().HideInCover(true);
				GetPlayerController().PlaySound(PlayerSounds.Sound.SitDown);
			}
		}

		/// <summary>
		/// States listed for a move-to-node switch, in this order.
		/// </summary>
		protected override IEnumerable<Type> GetStatesToSwitchToMoveToNode()
		{
			return new[] {
				typeof (PlayerStateThirdPerson),
				typeof (PlayerStateMoveToNode),
			};
		}

		protected override void OnPlayerMoveToNodeEvent()
		{
		}
	}
}
