/*
 * Running camera state for a move to a node with a different Frontline in a different room, while
 * no arrive or leave run is playing. It starts from the inherited running position and pulls it
 * toward the running offsets, each scaled by running progress. It looks at the center of the units
 * in the current and next rooms.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CameraOnRunningBetweenRoomsState : CameraOnRunningState
	{
		public CameraOnRunningBetweenRoomsState(AnimationCurve rotationCurve, float playerNodesHeight, Transform cameraTransform, float distanceForOffsetOnLeaving, float distanceForOffsetOnArriving, Vector3 cameraOffsetOnRunning)
			:base(rotationCurve, playerNodesHeight, cameraTransform, distanceForOffsetOnLeaving, distanceForOffsetOnArriving, cameraOffsetOnRunning)
		{

		}
		
		public override bool IsValid()
		{
			bool arriveRun = _playerController.Protagonist.nodeArrivalBehaviour.arriveInProgress;
			bool leaveRun = _playerController.Protagonist.leaveNodeBehaviour.leavingInProgress;
			
			// Both nodes are dereferenced here, so both must be set before this is called.
			return _targetNode != _currentNode && 
				_targetNode.Frontline != _currentNode.Frontline && 
				_targetNode.ParentRoom != _currentNode.ParentRoom && 
				!arriveRun && !leaveRun;
		}
		
		public override Vector3 GetTargetLook()
		{
			Vector3 avgAIPosition = CalculateAIsOrNodesCenter();
			
			return (avgAIPosition - _cameraTransform.position).normalized;
		}
		
		public override Vector3 GetTargetPosition(Vector3 shift)
		{
			Vector3 targetPosition = base.GetTargetPosition(shift);
			
			float distLen = (targetPosition - _playerController.Position).magnitude;
			
			float rp = GetRunngingProgress();
			
			// Moves along the camera's forward only by the distance beyond
			// _cameraOffsetOnRunning.z, and only by the rp share of it; e.g. distance 8, z 5 and
			// rp 0.5 give a 1.5 step.
			if(distLen > _cameraOffsetOnRunning.z)
			{
				targetPosition = targetPosition + _cameraTransform.forward * (distLen - _cameraOffsetOnRunning.z) * rp;
			}
			
			if((targetPosition - _playerController.Position).y > _cameraOffsetOnRunning.y)
			{
				// When the camera sits higher above the player than the y offset, the added term
				// is negative and lowers it by the rp share of the excess.
				targetPosition = targetPosition + _cameraTransform.up * (_cameraOffsetOnRunning.y - (targetPosition - _playerController.Position).y) * rp;
			}

			// Finish targets get no sideways offset.
			if(_targetNode.Type != PlayerNode.NodeType.Finish)
			{
				// The sideways sign follows the target node's overpass side: Left gives -x and any
				// other type gives +x.
				targetPosition = targetPosition + _cameraTransform.right
						* _cameraOffsetOnRunning.x 
						* rp 
						* (_targetNode.NodeOverpassType == PlayerNode.OverpassType.Left ? -1 : 1);
			}
						
			
			return targetPosition;			
		}
		
		
		
	}
}
