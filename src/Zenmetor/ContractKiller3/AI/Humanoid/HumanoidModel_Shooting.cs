using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	public class HumanoidModel_Shooting : HumanoidModel.IMode, IHumanoidShootingModel
	{
		private const float FIRING_LAYER_TWEEN_DURATION = 0.2f;

		private const string FIRING_STATE_TAG = "firing";
		private const int ACTUAL_SHOTS_PER_ANIMATION_STATE_LOOP = 1;
		private const float ACTUAL_SHOT_NORMALIZED_TIME_OFFSET = 0.05f;
		private const int RELOAD_ACTION_ID = 99;

		private static readonly int SHOOTING_POSE_PARAM_ID = Animator.StringToHash("ShootingPose");
		private static readonly int SHOOTING_MODE = 2;
		private static readonly int FIRING_FLAG = Animator.StringToHash("FlagShootingFiring");
		private const float LOOK_AT_TWEEN_DURATION = 0.25f;

		public struct Parameters
		{
			public ShootingPoses pose;
			public System.Func<Vector3> targeter;
			public AIHumanoidWeaponGrip grip;
		};

		private Parameters _currentParameters;
		private IAnimatorTools _animatorTools;
		private IRootMotion _rootMotion;

		private bool _transitionPhaseEnded;

		private System.Action _onShot;
		private System.Action _onReload;

		private float _nextShotNormalizedTime;
		private bool _isFiring;

		private System.Func<Vector3> _rootRotationTargeter;

		private GenericIdleAction _currentAction;

		private int FIRING_LAYER_INDEX
		{
			get
			{
				switch (_currentParameters.grip)
				{
					case AIHumanoidWeaponGrip.Pistol:
						return 3;
					case AIHumanoidWeaponGrip.Minigun:
						return 5;
					case AIHumanoidWeaponGrip.AssaultRifle:
						return 1;
				}

				return 1;
			}
		}

		private float FIRING_LOOP_ANIMATION_STATE_LENGTH
		{
			get
			{
				switch (_currentParameters.grip)
				{
					case AIHumanoidWeaponGrip.Pistol:
					case AIHumanoidWeaponGrip.AssaultRifle:
						return 0.2f;

					case AIHumanoidWeaponGrip.Minigun:
						return 2.0f;
				}

				return 0.2f;
			}
		}

		#region IMode

		public string Tag { get { return "shooting"; } }

		public void Activate(object parameters)
		{
			_currentParameters = (Parameters)parameters;

			ShootingPoses p = (ShootingPoses)_currentParameters.pose;
			_animatorTools.animator.SetInteger(SHOOTING_POSE_PARAM_ID, (int)p);
			_animatorTools.animator.SetInteger("RequestedMode", SHOOTING_MODE);
			_animatorTools.EnableLookAt(_currentParameters.targeter, LOOK_AT_TWEEN_DURATION, true);

			_rootRotationTargeter = null;
			_rootMotion.SetXZModeAnimation();
			_rootMotion.SetYModeAnimation();
			_animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 1.0f, FIRING_LAYER_TWEEN_DURATION);

			_transitionPhaseEnded = false;
		}

		public void Deactivate()
		{
			_onShot = null;

			_animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 0.0f, FIRING_LAYER_TWEEN_DURATION);
			_animatorTools.animator.speed = 1.0f;
			_animatorTools.DisableLookAt(LOOK_AT_TWEEN_DURATION);

			_currentParameters = default(Parameters);

			_rootRotationTargeter = null;
		}

		public void Tick()
		{
			if (_currentAction != null)
			{
				_currentAction.Tick();
			}

			if (_transitionPhaseEnded == false && _animatorTools.animator.IsInTransition(0) == false)
			{
				AnimatorStateInfo animState = _animatorTools.animator.GetCurrentAnimatorStateInfo(0);
				if (animState.IsTag(Tag))
				{
					_transitionPhaseEnded = true;

					_rootMotion.SetXZModeFixedPoint(_rootMotion.position);
				}
			}

			if (_rootRotationTargeter != null)
			{
				if (_currentParameters.pose == ShootingPoses.OpenSpaceCrouch || _currentParameters.pose == ShootingPoses.OpenSpaceStanding)
				{
					Vector3 direction = _rootRotationTargeter() - _rootMotion.position;
					direction.y = 0.0f;

					_rootMotion.SetXZModeFixedPoint(_rootMotion.position, Quaternion.LookRotation(direction));
				}
			}

			if (_onShot != null)
			{
				int layerIndex = FIRING_LAYER_INDEX;

				AnimatorStateInfo animationStateInfo;
				if (_animatorTools.animator.IsInTransition(layerIndex))
				{
					animationStateInfo = _animatorTools.animator.GetNextAnimatorStateInfo(layerIndex);
				}
				else
				{
					animationStateInfo = _animatorTools.animator.GetCurrentAnimatorStateInfo(layerIndex);
				}

				if (animationStateInfo.IsTag(FIRING_STATE_TAG) && animationStateInfo.normalizedTime > _nextShotNormalizedTime)
				{
					_onShot();
					_nextShotNormalizedTime += 1.0f;
				}
			}
		}

		#endregion // IMode

		public HumanoidModel_Shooting(IAnimatorTools animatorTools, IRootMotion rootMotion)
		{
			_animatorTools = animatorTools;
			_rootMotion = rootMotion;
		}

		public void StartIdle()
		{
			_onShot = null;

			_animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 1.0f, FIRING_LAYER_TWEEN_DURATION);
			_animatorTools.animator.SetBool(FIRING_FLAG, false);
			_animatorTools.animator.speed = 1.0f;
		}

		public void StartFiring(float shotInterval, System.Action onShot)
		{
			_onShot = onShot;

			_animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 1.0f, FIRING_LAYER_TWEEN_DURATION);
			if (!_animatorTools.animator.GetBool(FIRING_FLAG))
			{
				_nextShotNormalizedTime = ACTUAL_SHOT_NORMALIZED_TIME_OFFSET;
				_animatorTools.animator.SetBool(FIRING_FLAG, true);
			}

			float firingDuration = shotInterval * ACTUAL_SHOTS_PER_ANIMATION_STATE_LOOP;
			_animatorTools.animator.speed = FIRING_LOOP_ANIMATION_STATE_LENGTH / firingDuration;
		}

		public System.Func<Vector3> rootRotationTargeter
		{
			set
			{
				if (value == null)
				{
					if (_transitionPhaseEnded == false)
					{
						_rootMotion.SetXZModeAnimation();
					}
					else
					{
						_rootMotion.SetXZModeFixedPoint(_rootMotion.position);
					}
				}

				_rootRotationTargeter = value;
			}
		}

		public void DoReload(float duration, System.Action onComplete)
		{
			_animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 0.0f, FIRING_LAYER_TWEEN_DURATION);

			DoAction(RELOAD_ACTION_ID, delegate()
			{
				_animatorTools.TweenLayerWeight(FIRING_LAYER_INDEX, 1.0f, FIRING_LAYER_TWEEN_DURATION);

				if (onComplete != null)
				{
					onComplete();
				}
			}
			);
		}

		private void DoAction(int id, System.Action onComplete)
		{
			if (_currentAction != null)
			{
				_currentAction.Abort();
			}

			_currentAction = new GenericIdleAction(_animatorTools,
				id,
				delegate()
				{
					_currentAction = null;
					if (onComplete != null)
					{
						onComplete();
					}
				}
			);
		}

		private void UnitPlacedCallback(bool completed)
		{
			if (completed)
			{
				_rootMotion.SetXZModeFixedPoint(Vector3.zero);
				_rootMotion.SetYModeAnimation();
			}
		}
#if UNITY_EDITOR
		public string currentState
		{
			get
			{
				return null;
			}
		}
#endif
	}
}
