/*
 * Plays the player's animated exit from a node and reports when it is done. StartLeaveNode chooses
 * a jump or a side-exit base-layer action, then watches an animator parameter for the end of the
 * exit. Transition tag events from OnTransitionStarted can also end the exit, and they switch root
 * motion or physics as the animation moves on. EndLeavingCoverPhase runs its work once per exit,
 * guarded by leavingInProgress, whichever signal comes first. Init must run before StartLeaveNode,
 * and Cleanup removes the transition subscription.
 */
namespace Zenmetor.Actor 
{
	using System;
	using UnityEngine;
	using Zenmetor.CharacterActor;
	using Zenmetor.ContractKiller3;
	
	public class PlayerLeaveNodeBehaviour : Actor.UpdatableBehaviour
	{
		/// <summary>
		/// Set to true only on the animated path and cleared by EndLeavingCoverPhase, so it stays
		/// false when the exit finishes immediately.
		/// </summary>
		public bool leavingInProgress { get; private set; }
		
		private const float MIN_CLIFF_HEIGHT = 1f;
		
		private const int JUMP_OVER_COVER_ACTION_ID = 50;
		private const int JUMP_OVER_CLIFF_ACTION_ID = 51;
		private const int EXIT_FROM_COVER_LEFT_ACTION_ID = 52;
		private const int EXIT_FROM_COVER_FORWARD_ACTION_ID = 53;
		private const int EXIT_FROM_COVER_RIGHT_ACTION_ID = 54;
		
		static private int START_RUNNING_FROM_COVER_TRANSITION_ID = Animator.StringToHash("leaving");
		static private int START_JUMP_FROM_COVER_TRANSITION_ID = Animator.StringToHash("jump");
		static private int END_RUNNING_FROM_COVER_TRANSITION_ID = Animator.StringToHash("motion");

		static private int START_FIND_TRAJECTORY_PARAM_ID = Animator.StringToHash("startFindTrajectory");
		static private int START_GRAVITY_FLYING_PARAM_ID = Animator.StringToHash("start_gravity_flying");
		
		AnimationBehaviour _animationBeh;
		IRootMotion _rootMotion;
		ILookingBehaviour _lookingBehaviour;
		
		Action _onFinished;
		/// <summary>
		/// Filled on the first jump preparation and reused afterwards, so colliders added to
		/// children later are not toggled.
		/// </summary>
		Collider[] _playerColliders;
		bool _jump;
		
		#region IActorBehaviour Members
		public override void Init(Actor actor)
		{
			base.Init(actor);
			
			_animationBeh = ((ICharacterAnimation)actor).animationBehaviour;
			_animationBeh.baseLayerTransitionTagEventStart += OnTransitionStarted;
			_rootMotion = ((IActorMotion)actor).rootMotion;
			_lookingBehaviour = ((IActorLooking)actor).lookingBehaviour;
		}
		
		public override void Cleanup()
		{
			_animationBeh.baseLayerTransitionTagEventStart -= OnTransitionStarted;
			_animationBeh = null;
			_rootMotion = null;
			base.Cleanup();
		}
		#endregion
		
		public void StartLeaveNode(PlayerNode current, PlayerNode target, Action onFinished, PlayerNodeLink transitionalLink)
		{
			_onFinished = onFinished;
			
			// Both axes switch to animation-driven root motion before the branch, so the
			// immediate-finish path also leaves root motion in this mode.
			_rootMotion.SetXZModeAnimation();
			_rootMotion.SetYModeAnimation();
			
			// With no current node, a door node or no link to leave by, no animation plays and the
			// caller is told at once.
			if (current == null || current.IsDoorNode || transitionalLink == null)
			{
				SafeCallFinishedDelegate();
			}
			else
			{
				_jump = transitionalLink != null && transitionalLink.jumpOver;
				
				leavingInProgress = true;
				
				_animationBeh.AddParameterWatch(START_FIND_TRAJECTORY_PARAM_ID, EndLeavingCoverPhase);
				
				if (_jump) 
				{
					// Reaching the gravity-flying parameter turns colliders and physics back on
					// mid-jump, so the landing is handled by physics.
					_animationBeh.AddParameterWatch(START_GRAVITY_FLYING_PARAM_ID, delegate { PrepareComponentsForJump(false); });
				
					// Compares the vertical drop to the target: actor at y=3.5 and target at y=2
					// gives 1.5 > 1, so the cliff jump plays, while a drop of exactly 1 plays the
					// cover jump.
					if (actor.transform.position.y - target.transform.position.y > MIN_CLIFF_HEIGHT)
						_animationBeh.BaseLayerAction = JUMP_OVER_CLIFF_ACTION_ID;
					else 
						_animationBeh.BaseLayerAction = JUMP_OVER_COVER_ACTION_ID;
				}
				else
					switch (transitionalLink.leavingSide) 
					{
						
					case PlayerNodeLink.LeavingSideEnum.Forward :
						_animationBeh.BaseLayerAction = EXIT_FROM_COVER_FORWARD_ACTION_ID;
						break;
						
					case PlayerNodeLink.LeavingSideEnum.Left :
						_animationBeh.BaseLayerAction = EXIT_FROM_COVER_LEFT_ACTION_ID;
						break;
						
					case PlayerNodeLink.LeavingSideEnum.Right :
						_animationBeh.BaseLayerAction = EXIT_FROM_COVER_RIGHT_ACTION_ID;
						break;
					}
			}
		}
		
		void OnTransitionStarted(int transitionID)
		{
			if (transitionID == START_JUMP_FROM_COVER_TRANSITION_ID)
			{
				_rootMotion.SetXZModeAnimation();
				
				// At jump start the colliders are disabled and the rigidbody made kinematic, so
				// the animation can carry the actor over geometry.
				PrepareComponentsForJump(true);
			}
			else if (transitionID == END_RUNNING_FROM_COVER_TRANSITION_ID)
			{
				EndLeavingCoverPhase();
			}
			else if (transitionID == START_RUNNING_FROM_COVER_TRANSITION_ID)
			{
				_rootMotion.SetXZModeAnimation();
			}
		}
		
		void EndLeavingCoverPhase()
		{
			if(leavingInProgress)
			{
				leavingInProgress = false;
				
				if (_jump)
				{
					PrepareComponentsForJump(false);
				}
				
				// The look direction takes the animator's final root rotation, so the character
				// keeps facing where the exit animation left it.
				_lookingBehaviour.lookOrientation = _animationBeh.animator.rootRotation;
				
				_animationBeh.BaseLayerAction = 0;
				
				// With the watch stopped and leavingInProgress cleared, a later signal for the
				// same exit does nothing.
				_animationBeh.StopParameterWatch(START_FIND_TRAJECTORY_PARAM_ID);
				
				SafeCallFinishedDelegate();
			}
		}
		
		void PrepareComponentsForJump(bool jumping)
		{
			if (_playerColliders == null)
				_playerColliders = actor.gameObject.GetComponentsInChildren<Collider>();
			foreach (Collider c in _playerColliders)
				c.enabled = !jumping;
			// PrepareComponentsForJump(true) turns colliders off and kinematic on, and passing
			// false reverses both.
			actor.rigidbody.isKinematic = jumping;
		}
		
		void SafeCallFinishedDelegate()
		{
			if (_onFinished != null)
			{
				//локальная переменная как защита от StartLeaveNode во время выполнения _onFinished().
				Action onFinishedTmpCopy = _onFinished;
				_onFinished = null;
				
				onFinishedTmpCopy();
			}
		}
	}
}
