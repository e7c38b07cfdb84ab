/*
 * Camera state for moving between two different nodes in the same room and on the same frontline
 * while the player is not steering the camera. It looks at the midpoint of the two nodes, lifted
 * by node height and pushed 3 units along their averaged forward direction, and inherits its
 * position logic.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CameraOnChangeCoverOnFrontlineState : CameraOnRunningState
	{
		public CameraOnChangeCoverOnFrontlineState(AnimationCurve rotationCurve, float playerNodesHeight, Transform cameraTransform,
		                                           float distanceForOffsetOnLeaving, float distanceForOffsetOnArriving,
		                                           Vector3 cameraOffsetOnRunning)
			: base(rotationCurve, playerNodesHeight, cameraTransform, distanceForOffsetOnLeaving, distanceForOffsetOnArriving, cameraOffsetOnRunning)
		{
		}

		public override bool IsValid()
		{
			// The null checks come first so ParentRoom and Frontline are read only on existing
			// nodes.
			return !_playerControlling && _targetNode != null && _currentNode != null && _targetNode != _currentNode && _targetNode.ParentRoom == _currentNode.ParentRoom && _targetNode.Frontline == _currentNode.Frontline;
		}

		public override Vector3 GetTargetLook()
		{
			Vector3 lookTarget = CalculateAIsOrNodesCenter();
			return (lookTarget - _cameraTransform.position).normalized;
		}

		public override Vector3 CalculateNodesCenter()
		{
			Vector3 nodesCenter = Vector3.zero;
			// Nodes at (0,0,0) and (4,0,0) with height 1.5 give (2, 1.5, 0) before the forward
			// push.
			nodesCenter += _currentNode.transform.position + _targetNode.transform.position;
			nodesCenter.y += _playerNodesHeight * 2f;
			nodesCenter /= 2f;

			// Opposite node forwards sum to zero, which normalizes to zero and leaves the midpoint
			// unpushed.
			Vector3 avgForward = (_currentNode.transform.forward + _targetNode.transform.forward).normalized;
			nodesCenter += avgForward * 3;
			return nodesCenter;
		}
	}
}
