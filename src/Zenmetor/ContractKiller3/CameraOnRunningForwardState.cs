/*
 * Running camera state for a move between nodes with different Frontline values inside the same
 * room, while no arrive or leave run is playing. It uses the inherited running position with the
 * same forward, height and side offsets as the between-rooms state, each scaled by running
 * progress. The camera looks along the protagonist's forward direction.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CameraOnRunningForwardState : CameraOnRunningState
	{
		public CameraOnRunningForwardState(AnimationCurve rotationCurve, float playerNodesHeight, Transform cameraTransform,float distanceForOffsetOnLeaving, float distanceForOffsetOnArriving, Vector3 cameraOffsetOnRunning)
			:base(rotationCurve, playerNodesHeight, cameraTransform, distanceForOffsetOnLeaving, distanceForOffsetOnArriving, cameraOffsetOnRunning)
		{

		}
		
		public override bool IsValid()
		{
			bool arriveRun = _playerController.Protagonist.nodeArrivalBehaviour.arriveInProgress;
			bool leaveRun = _playerController.Protagonist.leaveNodeBehaviour.leavingInProgress;
			
			return _targetNode != _currentNode && 
				_targetNode.Frontline != _currentNode.Frontline && 
				_targetNode.ParentRoom == _currentNode.ParentRoom && 
				!arriveRun && !leaveRun;
		}
		
		public override Vector3 GetTargetLook()
		{
			return _playerController.Protagonist.transform.forward;
		}
		
		public override Vector3 GetTargetPosition(Vector3 shift)
		{
			Vector3 targetPosition = base.GetTargetPosition(shift);
			
			float distLen = (targetPosition - _playerController.Position).magnitude;
			
			float rp = GetRunngingProgress();
			
			// At rp 0 the inherited position is kept unchanged, and at rp 1 the whole distance
			// beyond z is removed.
			if(distLen > _cameraOffsetOnRunning.z)
			{
				targetPosition = targetPosition + _cameraTransform.forward * (distLen - _cameraOffsetOnRunning.z) * rp;
			}
			
			// Height above the player is cut back toward the y offset; heights at or below it are
			// left as they are.
			if((targetPosition - _playerController.Position).y > _cameraOffsetOnRunning.y)
			{
				targetPosition = targetPosition + _cameraTransform.up * (_cameraOffsetOnRunning.y - (targetPosition - _playerController.Position).y) * rp;
			}
			
			// No sideways offset is applied when the target is a Finish node; otherwise a Left
			// overpass flips it to the left.
			if(_targetNode.Type != PlayerNode.NodeType.Finish)
			{
				targetPosition = targetPosition + _cameraTransform.right
						* _cameraOffsetOnRunning.x 
						* rp 
						* (_targetNode.NodeOverpassType == PlayerNode.OverpassType.Left ? -1 : 1);
			}
			
			return targetPosition;			
		}
	}
}
