/*
 * Drives a humanoid along a path at a walk or a run. Activate sets the animator to mode 4 and
 * fires the walk or run trigger. It then derives a start-side value from the angle between the
 * pawn's facing and the first path segment. Finally it hands the path to the root motion, with
 * FinishTrajectory as the arrival callback. Deactivate returns both root axes to animation
 * control, and Tick does nothing, so per-frame movement is left to the root motion.
 */
using Zenmetor.ContractKiller3.AI;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	public class HumanoidModel_Motion : HumanoidModel.IMode, IHumanoidMotionModel
	{
		private const float MATCH_ROTATION_DISTANCE = 0.5f;
		private static readonly int MOTION_MODE = 4;

		private static int RUN_TRIGGER = Animator.StringToHash("TriggerRun");
		private static int WALK_TRIGGER = Animator.StringToHash("TriggerWalk");
		private static int MOTION_START_ANGLE_PARAM = Animator.StringToHash("MotionStartSide");

		private Parameters _currentParameters;
		private IAnimatorTools _animatorTools;
		private IRootMotion _rootMotion;

		public string Tag { get { return "motion"; } }

		public struct Parameters
		{
			public MotionPoses pose;
			public Vector3[] trajectory;
			public Vector3 finalDirection;
			public System.Action onArrival;
		};

		public HumanoidModel_Motion(IAnimatorTools animatorTools, IRootMotion rootMotion)
		{
			_animatorTools = animatorTools;
			_rootMotion = rootMotion;
		}

		public void Activate(object parameters)
		{
			_currentParameters = (Parameters)parameters;

			_animatorTools.animator.SetInteger("RequestedMode", MOTION_MODE);

			float matchRotationDistance = 1.0f;
			switch (_currentParameters.pose)
			{
				case MotionPoses.Walk:
					_animatorTools.SetTrigger(WALK_TRIGGER);
					matchRotationDistance = 0.8f;
					break;
				case MotionPoses.Run:
					_animatorTools.SetTrigger(RUN_TRIGGER);
					matchRotationDistance = -0.05f;
					break;
			}

			// Calculate starting direction
			float angle = 0;
			if (_currentParameters.trajectory.Length > 1)
			{
				Vector3 desiredStartingDirection = _currentParameters.trajectory[1] - _currentParameters.trajectory[0];
				desiredStartingDirection.y = 0;
				desiredStartingDirection.Normalize();

				Vector3 pawnStartingDirection = _rootMotion.direction;
				pawnStartingDirection.y = 0;
				pawnStartingDirection.Normalize();

				// Positive when the first segment points to the pawn's left. For example, a pawn
				// facing +Z with a path heading +X gives -1 here.
				angle = Vector3.Dot(desiredStartingDirection, Vector3.Cross(pawnStartingDirection, Vector3.up));

				// When the path is close enough to the current facing, the start side is 0;
				// otherwise only its sign reaches the animator. A path with fewer than two points
				// also leaves it at 0.
				if (Vector3.Dot(desiredStartingDirection, pawnStartingDirection) > matchRotationDistance)
				{
					angle = 0;
				}
				else
				{
					angle = Mathf.Sign(angle);
				}
			}

			_animatorTools.animator.SetFloat(MOTION_START_ANGLE_PARAM, angle);

			float rootRotationSnapFactor = 0.5f;
			_rootMotion.SetXZModeTrajectory(_currentParameters.trajectory, FinishTrajectory, true, (System.Func<Vector3>)null, rootRotationSnapFactor, _currentParameters.finalDirection);
			_rootMotion.SetYModePhysics();
		}

		public void Deactivate()
		{
			_rootMotion.SetXZModeAnimation();
			_rootMotion.SetYModeAnimation();
		}

		public void Tick() { }

		private void FinishTrajectory(bool finished)
		{
			// Runs onArrival only when the root motion reports the path as finished.
			if (finished && _currentParameters.onArrival != null)
			{
				_currentParameters.onArrival();
			}
		}
	}
}
