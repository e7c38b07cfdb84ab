/*
 * Camera state for a move onto a different frontline during the arrival phase, active while an
 * arrival is in progress, no leave is in progress and the player is not steering the camera. It
 * looks toward the averaged player nodes or, for a Finish node, along that node's forward. Its
 * position takes the base target and bends it toward the configured running offset, scaled by the
 * running progress.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CameraOnArrivingToNewFrontlineState : CameraOnRunningState
	{
		public CameraOnArrivingToNewFrontlineState(AnimationCurve rotationCurve, float playerNodesHeight, Transform cameraTransform,
		                                           float distanceForOffsetOnLeaving, float distanceForOffsetOnArriving,
		                                           Vector3 cameraOffsetOnRunning)
			: base(rotationCurve, playerNodesHeight, cameraTransform, distanceForOffsetOnLeaving, distanceForOffsetOnArriving, cameraOffsetOnRunning)
		{
		}

		public override bool IsValid()
		{
			bool arriveInProgress = _playerController.Protagonist.nodeArrivalBehaviour.arriveInProgress;
			bool leavingInProgress = _playerController.Protagonist.leaveNodeBehaviour.leavingInProgress;
			return !_playerControlling && arriveInProgress && !leavingInProgress;
		}

		public override Vector3 GetTargetLook()
		{
			// A Finish target fixes the look direction to the node's own forward.
			if (_targetNode != null && _targetNode.Type == PlayerNode.NodeType.Finish)
			{
				return _targetNode.transform.forward;
			}
			Vector3 lookTarget = CalculateAIsOrNodesCenter();
			return (lookTarget - _cameraTransform.position).normalized;
		}

		public override Vector3 CalculateNodesCenter()
		{
			Vector3 nodesCenter = Vector3.zero;
			if (_targetNode)
			{
				// For a Finish node the center is its first linked node lifted by node height;
				// with no links it stays at zero.
				if (_targetNode.Type == PlayerNode.NodeType.Finish)
				{
					if (_targetNode.Links.Count > 0)
					{
						nodesCenter = _targetNode.Links[0].LinkedNode.transform.position;
						nodesCenter.y += _playerNodesHeight;
					}
				}
				else
				{
					return base.CalculateNodesCenter();
				}
			}

			return nodesCenter;
		}

		public override Vector3 GetTargetPosition(Vector3 shift)
		{
			Vector3 targetPos = base.GetTargetPosition(shift);
			// The running offsets apply only across frontlines; on the same frontline the base
			// position is returned unchanged.
			if (_currentNode.Frontline != _targetNode.Frontline)
			{
				float navOffset = (targetPos - _playerController.Position).magnitude;
				float curOffset = GetRunngingProgress();
				// Pulls the camera along its forward by the distance beyond z, scaled by progress;
				// distance 8, z 5 and progress 0.5 move it 1.5 units.
				if (navOffset > _cameraOffsetOnRunning.z)
				{
					targetPos += _cameraTransform.forward * (navOffset - _cameraOffsetOnRunning.z) * curOffset;
				}
				// When the camera sits higher above the player than y, the negative factor lowers
				// it; height 4, y 2 and progress 0.5 give 1 unit down.
				if ((targetPos - _playerController.Position).y > _cameraOffsetOnRunning.y)
				{
					targetPos += _cameraTransform.up * (_cameraOffsetOnRunning.y - (targetPos - _playerController.Position).y) * curOffset;
				}
				// Finish targets get no sideways shift; a Left overpass shifts by negative x,
				// every other overpass type by positive x.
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
