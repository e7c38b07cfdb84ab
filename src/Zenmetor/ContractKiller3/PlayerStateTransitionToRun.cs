/*
 * Player state that starts a run from cover to a node. Entering announces the third-person view,
 * disables bomb activation, stops firing, hides the player in cover, reports the player moving and
 * the camera not under player control, and orders the move to the stored target node. A watch on
 * the end_fast_motion animator parameter freezes the animator at speed 0 if the state is not yet
 * ready to switch; OnExit pops that speed. When a base-layer transition tagged leaving or jump
 * ends, the protagonist is snapped onto the current node. Either return-path view event marks the
 * transition complete, and exit runs the one-shot end action.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class PlayerStateTransitionToRun : PlayerStateTransition,
		Message.ISubscriber,
		MessageStartWeaponDisappearance.ISubscriber,
		MessageViewTransitionAnimationEvent.ISubscriber
	{
		/// <summary>
		/// Cached on entry so the parameter watch and OnExit act on the same animation behaviour.
		/// </summary>
		Zenmetor.CharacterActor.AnimationBehaviour _animationBeh;
		float _lastAnimatorSpeed;
		bool _animatorSpeedPushed;
		/// <summary>
		/// End of the node chain found by FindEndNode, shared with PlayerStateRun.
		/// </summary>
		private PlayerNode _targetNode;
		/// <summary>
		/// One-shot callback: it is run and cleared on the next exit.
		/// </summary>
		private Action _endAction = null;

		public PlayerStateTransitionToRun()
		{
		}

		/// <summary>
		/// Animator hashes compared against parameter and transition-tag ids.
		/// </summary>
		private static int END_FAST_MOTION_PARAMETER_ID = UnityEngine.Animator.StringToHash("end_fast_motion");
		private static int END_FAST_MOTION_TRANSITION = UnityEngine.Animator.StringToHash("leaving");
		private static int END_FAST_MOTION_JUMP_TRANSITION = UnityEngine.Animator.StringToHash("jump");

		/// <summary>
		/// Must be called before entry, because OnEnter passes _targetNode to MoveToNode.
		/// </summary>
		public void SetTargetNode(PlayerNode targetNode)
		{
			_targetNode = PlayerNode.FindEndNode(targetNode);
			GetState<PlayerStateRun>().SetTargetNode(_targetNode);
		}

		public void SetActionOnEndTransitionView(Action act)
		{
			_endAction = act;
		}

		protected override void OnEnter(PlayerState prevState)
		{
			base.OnEnter(prevState);
			GameMessenger.Get<MessageViewTransitionAnimationEvent>().Subscribe(this);
			GameMessenger.Get<MessageStartWeaponDisappearance>().Subscribe(this);

			GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.ThirdPerson);
			GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);

			GetPlayerController().WeaponController.Fire(false);
			_animationBeh = GetPlayerController().Protagonist.animationBehaviour;
			_animatorSpeedPushed = false;
			// The freeze applies only while the state is not ready to switch, and is recorded so
			// exit can undo it exactly once.
			GetPlayerController().Protagonist.animationBehaviour.AddParameterWatch(END_FAST_MOTION_PARAMETER_ID, () => {
				if (!IsStateReadyToSwitch()) {
					_animationBeh.PushAnimatorSpeed(0);
					_animatorSpeedPushed = true;
				}
			} );
			GetPlayerController().HideInCover(true);
			GameMessenger.Get<MessagePlayerMoving>().Send(true);
			GameMessenger.Get<MessagePlayerControllCamera>().Send(false);

			// Tells the run state the run has already started.
			GetState<PlayerStateRun>().alreadyRun = true;
			GetPlayerController().MoveToNode(_targetNode);
			// Paired with the removal in OnExit so the handler does not outlive the state.
			GetPlayerController().Protagonist.animationBehaviour.baseLayerTransitionTagEventEnd += CheckBaseLayerTransitionTag;
		}

		protected override void OnExit()
		{
			// Guarded because the controller or protagonist may be gone when exit runs during
			// teardown.
			if (GetPlayerController() != null && GetPlayerController().Protagonist != null)
			{
				GetPlayerController().Protagonist.animationBehaviour.baseLayerTransitionTagEventEnd -= CheckBaseLayerTransitionTag;
			}
			if (_endAction != null)
			{
				// Runs on every exit, whether or not the transition completed.
				_endAction();
			}
			_endAction = null;
			// Pops only when the end-fast-motion watch pushed a speed during this transition.
			if (_animatorSpeedPushed)
			{
				_animationBeh.PopAnimatorSpeed();
				_animatorSpeedPushed = false;
			}

			GameMessenger.Get<MessageViewTransitionAnimationEvent>().Unsubscribe(this);
			GameMessenger.Get<MessageStartWeaponDisappearance>().Unsubscribe(this);
			base.OnExit();
		}

		protected override void OnDestroy()
		{
			GameMessenger.Get<MessageViewTransitionAnimationEvent>().Unsubscribe(this);
			GameMessenger.Get<MessageStartWeaponDisappearance>().Unsubscribe(this);
			base.OnDestroy();
		}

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

		/// <summary>
		/// Move requests during the transition are ignored.
		/// </summary>
		public override void OnPlayerMoveToNode(PlayerNode node)
		{
		}

		private void CheckBaseLayerTransitionTag(int tagID) {
			if (tagID == END_FAST_MOTION_TRANSITION || tagID == END_FAST_MOTION_JUMP_TRANSITION) {
				// Snaps position and facing to the node so the animation ends exactly on it.
				PlayerNode n = GetPlayerController().Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
				GetPlayerController().Protagonist.transform.position = n.transform.position;
				GetPlayerController().Protagonist.transform.forward = n.NodeForward;
			}
		}

		public void OnStartWeaponDisappearance()
		{
			(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).firstPersonBehaviour.DissapearWeapon(OnFirstPersonWeaponDissappeared);
		}

		public void OnFirstPersonWeaponDissappeared()
		{
			(GetPlayerController().Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();
			GameMessenger.Get<MessageStopWeaponDisappearance>().Send();
		}

		public void OnViewTransitionAnimationEvent(ViewTransitionEvents animationEvent)
		{
			// Either return-path event completes the transition through the inherited flag.
			if (animationEvent == ViewTransitionEvents.ScopeToThirdPlayerAppearance)
			{
				_transitionComplete = true;
			}
			if (animationEvent == ViewTransitionEvents.FirstToThirdPlayerHideInCover)
			{
				_transitionComplete = true;
			}
		}
	}
}
