/*
 * Fallback camera state that is valid once while both nodes are set. Reading its position or look
 * marks it as used, and it stays invalid until Exit clears the mark. It places the camera at the
 * shifted camera point of whichever node the player is nearer to. It looks at the average position
 * of the units in the current and next rooms, leaving out sentry guns.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.SentryGun;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class DefaultCameraState : BaseCameraState
	{
		/// <summary>
		/// Set by GetTargetPosition and GetTargetLook, and cleared only in Exit.
		/// </summary>
		bool _wasUsed;
		
		public DefaultCameraState(AnimationCurve rotationCurve, float playerNodesHeight,Transform cameraTransform,
			float distanceForOffsetOnLeaving, float distanceForOffsetOnArriving)
			:base(rotationCurve, playerNodesHeight, cameraTransform,distanceForOffsetOnLeaving, distanceForOffsetOnArriving)
		{
			
		}

		public override void Exit()
		{
			base.Exit();
			
			_wasUsed = false;
		}
		
		public override bool IsValid()
		{
			if(_wasUsed)
			{
				return false;
			}
			
			// Both nodes are required, since GetTargetPosition reads them without checks.
			return (_targetNode != null && _currentNode != null);
		}
		
		public override Vector3 GetTargetPosition(Vector3 shift)
		{	
			_wasUsed = true;
			
			Vector3 target = _playerController.Position;
			
			PlayerNode targetPosNode;
			
			// Ties pick the target node; e.g. equal distances of 4 choose _targetNode.
			if((_playerController.Position - _targetNode.transform.position).magnitude > (_playerController.Position - _currentNode.transform.position).magnitude)
			{
				targetPosNode = _currentNode;				
			}
			else
			{
				targetPosNode = _targetNode;				
			}			
			
			target = targetPosNode.transform.position +	targetPosNode.transform.forward * targetPosNode.CameraForwardShift + targetPosNode.transform.right * targetPosNode.CameraHorizontalShift;
			
			target += shift;
			
			return target;
		}
		
		public override Vector3 GetTargetLook()
		{
			_wasUsed = true;
			
			// Looks from the camera's current position toward the unit center; if the two points
			// coincide, the normalized vector is zero.
			Vector3 avgAIPosition = CalculateAIsOrNodesCenter();
			
			return (avgAIPosition - _cameraTransform.position).normalized;
		}
		
		override public Vector3 CalculateAIsOrNodesCenter()
		{
			Vector3 result = Vector3.zero;			
			
			if(_playerController.Protagonist.roomBehaviour.CurrentRoom != null)
			{			
				// A new list, so removing sentry guns does not touch the room's own collection.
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
