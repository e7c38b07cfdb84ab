/*
 * Camera state for while the player controls the camera. It is valid only when _playerControlling
 * is set. It places the camera at the shifted camera point of whichever node, current or target,
 * the player is nearer to, and looks along the player controller's own look direction.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CameraOnPlayerControlState : BaseCameraState
	{
		public CameraOnPlayerControlState(AnimationCurve rotationCurve, float playerNodesHeight, Transform cameraTransform, float distanceForOffsetOnLeaving, float distanceForOffsetOnArriving)
			:base(rotationCurve, playerNodesHeight, cameraTransform, distanceForOffsetOnLeaving, distanceForOffsetOnArriving)
		{

		}
		
		public override bool IsValid()
		{
			return _playerControlling;
		}
		
		public override Vector3 GetTargetPosition(Vector3 shift)
		{
			Vector3 targetPosition = Vector3.zero;
			
			// If either node is null, no node point is used and the result is just shift, measured
			// from the origin.
			if(_targetNode != null && _currentNode != null)
			{
				PlayerNode targetPosNode;
				
				// Ties go to the target node; e.g. a player 3 units from the target and 5 from the
				// current node picks the target.
				if((_playerController.Position - _targetNode.transform.position).magnitude > (_playerController.Position - _currentNode.transform.position).magnitude)
				{
					targetPosNode = _currentNode;				
				}
				else
				{
					targetPosNode = _targetNode;				
				}
				
				targetPosition = targetPosNode.transform.position + 
					targetPosNode.transform.forward * targetPosNode.CameraForwardShift +
					targetPosNode.transform.right * targetPosNode.CameraHorizontalShift;
			}
			
			targetPosition += shift;
			
			return targetPosition;			
		}
		
		public override Vector3 GetTargetLook()
		{
			return _playerController.Look;
		}
	}
}
