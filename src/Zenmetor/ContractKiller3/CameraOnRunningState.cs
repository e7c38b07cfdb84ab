/*
 * Base running camera state that blends between the camera points of the current and target nodes
 * as the player runs. Each node's point is pulled toward the player the farther the player is from
 * that node. The two points are then mixed by the ratio of the two distances. Subclasses reuse
 * this position and add their own offsets. They also reuse the look center, which averages the
 * units of the current and next rooms while leaving out sentry guns.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.SentryGun;

namespace Zenmetor.ContractKiller3
{
	public class CameraOnRunningState : BaseCameraState
	{
		/// <summary>
		/// Running offset read by subclasses: x is sideways, y is the height limit above the player
		/// and z is the distance limit.
		/// </summary>
		protected Vector3 _cameraOffsetOnRunning;
		
		public CameraOnRunningState(AnimationCurve rotationCurve, float playerNodesHeight, Transform cameraTransform, 
			float distanceForOffsetOnLeaving, float distanceForOffsetOnArriving, Vector3 cameraOffsetOnRunning)
			:base(rotationCurve, playerNodesHeight, cameraTransform, distanceForOffsetOnLeaving, distanceForOffsetOnArriving)
		{			
			_cameraOffsetOnRunning = cameraOffsetOnRunning;
		}
		
		public override bool IsValid()
		{
			// Valid whenever the two node references differ.
			return _targetNode != _currentNode;
		}
		
		public override Vector3 GetTargetPosition(Vector3 shift)
		{
			float distToCurrent = (_playerController.Position - _currentNode.transform.position).magnitude;
			float distToTarget = (_playerController.Position - _targetNode.transform.position).magnitude;
			 
			Vector3 posCurrent =  _currentNode.transform.position + 
				_currentNode.transform.forward * _currentNode.CameraForwardShift +
				_currentNode.transform.right * _currentNode.CameraHorizontalShift;
			
			// The weight is the distance times 0.5, clamped: at 1 unit from the node the point is
			// halfway to the player, and at 2 or more it is the player position.
			posCurrent = Vector3.Lerp(posCurrent, 
										_playerController.Position,  
										Mathf.Clamp01(distToCurrent * 0.5f));
			
			Vector3 posTarget = _targetNode.transform.position +
				_targetNode.transform.forward * _targetNode.CameraForwardShift +
				_targetNode.transform.right * _targetNode.CameraHorizontalShift;
			
			posTarget = Vector3.Lerp(posTarget, 
										_playerController.Position,  
										Mathf.Clamp01(distToTarget * 0.5f));
			
			// Vector3.Lerp clamps the ratio to 0..1; e.g. distances 3 and 6 give 0.5, and once the
			// player is nearer the target than the current node the result is posTarget.
			Vector3 target = Vector3.Lerp(posCurrent, posTarget, distToCurrent/distToTarget);	
			
			target += shift;
			
			return target;
		}
		
		public override float GetShakingAngle()
		{
			// Shaking uses the running delta angle kept by the base state.
			return _runningRotationDeltaAngle;
		}
		
		override public Vector3 CalculateAIsOrNodesCenter()
		{
			Vector3 result = Vector3.zero;			
			
			if(_playerController.Protagonist.roomBehaviour.CurrentRoom != null)
			{			
				// A new list is built so that adding the next room's units and removing guns
				// leaves the room's own collection untouched.
				List<Unit> units = new List<Unit>(_playerController.Protagonist.roomBehaviour.CurrentRoom.UnitController.Units);
				
				Room nextRoom = Level.Instance.GetNextRoom(_playerController.Protagonist.roomBehaviour.CurrentRoom);
				
				if(nextRoom != null)
				{
					units.AddCollection(nextRoom.UnitController.Units);
				}
				
				// исключаем из рассмотрения пулеметы, так как игрок не может их убить,
				// а значит они будут перетягивать на себя камеру
				units.RemoveAll( u => u is SentryGun.SentryGun );				
				
				// If no units remain after filtering, the base center is used; with no current
				// room the zero vector is returned.
				if(units.Count != 0)
				{
					foreach (var unit in units)
					{
						result += unit.transform.position;
					}
					
					result /= units.Count;
				} else {
					return base.CalculateAIsOrNodesCenter();
				}
			}	
			
			return result;
		}
	}
}
