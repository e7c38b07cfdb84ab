/*
 * Running camera state for a run to a Finish node, either from a Finish node in another room or
 * from a CheckPoint, while no arrive or leave run is playing. Unlike its parent it ignores the
 * current node. It takes the target node's camera point, pulls it toward the player by distance,
 * and applies forward and height offsets scaled by arrival progress, with no sideways offset. The
 * camera looks along the protagonist's forward direction.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CameraOnRunningThroughRoomState : CameraOnRunningState
	{
		public CameraOnRunningThroughRoomState(AnimationCurve rotationCurve, float playerNodesHeight, Transform cameraTransform, float distanceForOffsetOnLeaving, float distanceForOffsetOnArriving, Vector3 cameraOffsetOnRunning)
			:base(rotationCurve, playerNodesHeight, cameraTransform, distanceForOffsetOnLeaving, distanceForOffsetOnArriving, cameraOffsetOnRunning)
		{

		}
		
		public override bool IsValid()
		{		
			bool arriveRun = _playerController.Protagonist.nodeArrivalBehaviour.arriveInProgress;
			bool leaveRun = _playerController.Protagonist.leaveNodeBehaviour.leavingInProgress;
			// The Finish-from-another-room test and the CheckPoint test are alternatives; either
			// one passes, provided the nodes differ, the target is Finish and no arrive or leave
			// run is playing.
			return _targetNode != _currentNode && 
				_targetNode.Type == PlayerNode.NodeType.Finish && 
				(((_currentNode.Type == PlayerNode.NodeType.Finish) && (_targetNode.ParentRoom != _currentNode.ParentRoom)) || (_currentNode.Type == PlayerNode.NodeType.CheckPoint)) && 
				!arriveRun && !leaveRun;
		}
		
		public override Vector3 GetTargetLook()
		{
			return _playerController.Protagonist.transform.forward;
		}
		
		public override Vector3 GetTargetPosition(Vector3 shift)
		{
			//Target position if playing camera on node
			float distToTarget = (_playerController.Position - _targetNode.transform.position).magnitude;
			
			Vector3 targetPosition = _targetNode.transform.position +
				_targetNode.transform.forward*_targetNode.CameraForwardShift +
				_targetNode.transform.right * _targetNode.CameraHorizontalShift;
			
			// At 2 or more units from the target the point equals the player position; at 0 it is
			// the node's own camera point.
			targetPosition = Vector3.Lerp(targetPosition, 
										_playerController.Position,  
										Mathf.Clamp01(distToTarget * 0.5f));
			targetPosition += shift;
			//Calculating offset
			float distLen = (targetPosition - _playerController.Position).magnitude;			
			
			// Progress grows with distance from the target, so the offsets are strongest far away
			// and fade to nothing on arrival.
			float rp = GetArriveRunngingProgress();
			
			if(distLen > _cameraOffsetOnRunning.z)
			{
				targetPosition = targetPosition + _cameraTransform.forward * (distLen - _cameraOffsetOnRunning.z) * rp;
			}
			
			if((targetPosition - _playerController.Position).y > _cameraOffsetOnRunning.y)
			{
				targetPosition = targetPosition + _cameraTransform.up * (_cameraOffsetOnRunning.y - (targetPosition - _playerController.Position).y) * rp;
			}					
			
			return targetPosition;			
		}
		
		/// <summary>
		/// Returns 0 when a node is missing or both nodes are the same. Otherwise it returns the
		/// distance to the target divided by _distanceForOffsetOnArriving, clamped to 0..1; e.g. 3
		/// over 6 gives 0.5, and 10 over 6 gives 1.
		/// </summary>
		public float GetArriveRunngingProgress()
		{
			if((_currentNode == null) || (_targetNode == null))
			{
				return 0;
			}
			
			if(_currentNode == _targetNode)
			{
				return 0;
			}
			
			float result = (_targetNode.transform.position - _playerController.Position).magnitude/_distanceForOffsetOnArriving;
			
			return Mathf.Clamp01(result);
		}
	}
}
