/*
 * Camera state for the leave phase, active while a leave is in progress, no arrival is in progress
 * and the player is not steering the camera. It keeps looking along the forward of the node being
 * left. For a move to a different frontline it pulls the base target position forward, down and
 * sideways toward the running offset, scaled by the running progress.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CameraOnLeavingFrontlineState : CameraOnRunningState
	{
		public CameraOnLeavingFrontlineState(AnimationCurve rotationCurve, float playerNodesHeight, Transform cameraTransform,
		                                     float distanceForOffsetOnLeaving, float distanceForOffsetOnArriving,
		                                     Vector3 cameraOffsetOnRunning)
			: base(rotationCurve, playerNodesHeight, cameraTransform, distanceForOffsetOnLeaving, distanceForOffsetOnArriving, cameraOffsetOnRunning)
		{
		}

		public override bool IsValid()
		{
			bool arriveInProgress = _playerController.Protagonist.nodeArrivalBehaviour.arriveInProgress;
			bool leavingInProgress = _playerController.Protagonist.leaveNodeBehaviour.leavingInProgress;
			// The two flags are tested the opposite way from the arriving state, so both cannot be
			// valid at once.
			return !_playerControlling && !arriveInProgress && leavingInProgress;
		}

		public override Vector3 GetTargetLook()
		{
			return _currentNode.transform.forward;
		}

		public override Vector3 GetTargetPosition(Vector3 shift)
		{
			Vector3 targetPos = base.GetTargetPosition(shift);
			// Same-frontline moves keep the base position.
			if (_currentNode.Frontline != _targetNode.Frontline)
			{
				float navOffset = (targetPos - _playerController.Position).magnitude;
				float curOffset = GetRunngingProgress();
				// Forward pull covers only the distance beyond z; distance 7, z 5 and progress 1
				// move it 2 units.
				if (navOffset > _cameraOffsetOnRunning.z)
				{
					targetPos += _cameraTransform.forward * (navOffset - _cameraOffsetOnRunning.z) * curOffset;
				}
				if ((targetPos - _playerController.Position).y > _cameraOffsetOnRunning.y)
				{
					// Lowers the camera toward height y when it is above it, in proportion to
					// progress.
					targetPos += _cameraTransform.up * (_cameraOffsetOnRunning.y - (targetPos - _playerController.Position).y) * curOffset;
				}
				// A Left overpass shifts by negative x, any other type by positive x; Finish
				// targets skip this.
				if (_targetNode.Type != PlayerNode.NodeType.Finish)
				{
					if (_targetNode.NodeOverpassType == PlayerNode.OverpassType.Left)
					{
						targetPos += _cameraTransform.right * _cameraOffsetOnRunning.x * curOffset * -1f;
					}
					else
					{
						targetPos += _cameraTransform.right * _cameraOffsetOnRunning.x * curOffset;
					}
				}
			}
			return targetPos;
		}
	}
}
