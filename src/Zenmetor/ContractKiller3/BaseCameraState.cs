/*
 * Supplies the shared behaviour behind the camera states. Each state reports through IsValid
 * whether it applies, and otherwise supplies a target position, a look direction and a shake
 * angle. Positions come from the protagonist's target or current PlayerNode plus that node's
 * camera shifts. Look points come from the averaged player nodes in the target node's room. Enter
 * resets the rotation timers, Update advances them along a looping rotation curve each frame, and
 * Exit drops the cached room so the next activation looks it up again. GetRunngingProgress yields
 * the 0..1 factor the frontline states use to blend their running offsets.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class BaseCameraState : ICameraControlState
	{
		/// <summary>
		/// Last curve value sampled by Update, kept only so the next Update can compute the
		/// per-frame delta.
		/// </summary>
		private float _runningRotationAngle;
		/// <summary>
		/// Change of the curve angle since the previous Update; zeroed on Enter.
		/// </summary>
		protected float _runningRotationDeltaAngle;
		/// <summary>
		/// Read through GameplayController on every access rather than cached.
		/// </summary>
		protected PlayerController _playerController {
			get
			{
				return GameplayController.PlayerController;
			}
		}
		/// <summary>
		/// Null when the current node is not a PlayerNode, because of the as-cast.
		/// </summary>
		protected PlayerNode _currentNode {
			get
			{
				return _playerController.Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
			}
		}
		protected PlayerNode _targetNode {
			get
			{
				return _playerController.Protagonist.travelingBehaviour.TargetNode as PlayerNode;
			}
		}
		/// <summary>
		/// Seconds since Enter; Update wraps it by the curve length before sampling.
		/// </summary>
		private float _lifeTime;

		private AnimationCurve _rotationCurve;

		protected bool _playerControlling;
		protected Transform _cameraTransform;
		protected float _playerNodesHeight;

		protected float _distanceForOffsetOnLeaving;
		protected float _distanceForOffsetOnArriving;

		/// <summary>
		/// Filled lazily by CalculateNodesCenter and cleared in Exit.
		/// </summary>
		protected Room _targetNodeRoom;

		public BaseCameraState(AnimationCurve rotationCurve, float playerNodesHeight, Transform cameraTransform, float distanceForOffsetOnLeaving, float distanceForOffsetOnArriving)
		{
			_rotationCurve = rotationCurve;
			_playerNodesHeight = playerNodesHeight;
			_cameraTransform = cameraTransform;

			_distanceForOffsetOnLeaving = distanceForOffsetOnLeaving;
			_distanceForOffsetOnArriving = distanceForOffsetOnArriving;

		}

		public virtual void UpdateControlling(bool playerControlling)
		{
			_playerControlling = playerControlling;
		}

		/// <summary>
		/// The base state never applies; derived states override this to decide when they are
		/// active.
		/// </summary>
		public virtual bool IsValid()
		{
			return false;
		}

		/// <summary>
		/// The target node takes precedence over the current node, and the player position is used
		/// when neither exists; shift is added in every case. For example, a node at the origin
		/// facing +z with CameraForwardShift 2 and CameraHorizontalShift 1 gives (1, 0, 2) before
		/// shift.
		/// </summary>
		public virtual Vector3 GetTargetPosition(Vector3 shift)
		{
			Vector3 targetPos = _playerController.Position;
			if (_targetNode != null)
			{
				targetPos = _targetNode.transform.position + _targetNode.transform.forward * _targetNode.CameraForwardShift + _targetNode.transform.right * _targetNode.CameraHorizontalShift;
			}
			else if (_currentNode != null)
			{
				targetPos = _currentNode.transform.position + _currentNode.transform.forward * _currentNode.CameraForwardShift + _currentNode.transform.right * _currentNode.CameraHorizontalShift;
			}

			targetPos += shift;
			return targetPos;
		}

		public virtual Vector3 GetTargetLook()
		{
			return Vector3.forward;
		}

		public virtual float GetShakingAngle()
		{
			return 0f;
		}

		public virtual void Enter()
		{
			_runningRotationAngle = 0f;
			_runningRotationDeltaAngle = 0f;
			_lifeTime = 0f;
		}

		public virtual Vector3 CalculateNodesCenter()
		{
			Vector3 nodesCenter = Vector3.zero;
			if (_targetNode)
			{
				int nodesCount = 0;

				// The room is resolved once and reused until Exit.
				if (_targetNodeRoom == null) {
					_targetNodeRoom = _targetNode.ParentRoom.GetComponent<Room>();
				}
				List<UnitNode> nodes = _targetNodeRoom.Nodes.GetAll(new NodeTypeSpecification<PlayerNode>());
				List<UnitNode> filteredNodes = nodes;
				// Within one room, only nodes on or ahead of the target's frontline are averaged.
				if (_targetNode.ParentRoom == _currentNode.ParentRoom)
				{
					filteredNodes = nodes.FindAll(node => node.Frontline >= _targetNode.Frontline);
				}

				foreach (var node in filteredNodes)
				{
					nodesCenter += node.transform.position;
					// Height is added once per node and then divided by the count, so the average
					// is lifted by exactly one _playerNodesHeight; nodes at y 0 and 2 with height
					// 1.5 give (1.5 + 3.5) / 2 = 2.5.
					nodesCenter.y += _playerNodesHeight;
					++nodesCount;
				}

				nodesCenter /= nodesCount;
			}

			return nodesCenter;
		}

		/// <summary>
		/// Hook for derived states; here it is just the node center.
		/// </summary>
		public virtual Vector3 CalculateAIsOrNodesCenter()
		{
			return CalculateNodesCenter();
		}

		/// <summary>
		/// Ratio of the player's distance from each end node to the matching offset distance; the
		/// minimum rises while leaving, stays 1 mid-run and falls on arrival. With leaving 4 and
		/// arriving 6, standing 2 from the current node and 10 from the target gives min(0.5, 1.67)
		/// = 0.5.
		/// </summary>
		public float GetRunngingProgress()
		{
			if (_currentNode == null || _targetNode == null)
			{
				return 0f;
			}
			if (_currentNode == _targetNode)
			{
				return 0f;
			}
			float curProgress = (_currentNode.transform.position - _playerController.Position).magnitude / _distanceForOffsetOnLeaving;
			float targetProgress = ((_targetNode.transform.position - _playerController.Position).magnitude / _distanceForOffsetOnArriving);

			return Mathf.Clamp01(Mathf.Min(curProgress, targetProgress));
		}

		public virtual void Update()
		{
			// Wraps the lifetime by the last key's time so the curve loops; with the last key at 2
			// s, a lifetime of 5.3 samples at 1.3.
			float lifeTime = _lifeTime % _rotationCurve.keys[_rotationCurve.keys.Length - 1].time;

			float angle = _rotationCurve.Evaluate(lifeTime);

			// The delta must be taken before the stored angle is overwritten.
			_runningRotationDeltaAngle = angle - _runningRotationAngle;
			_runningRotationAngle = angle;
			_lifeTime += Time.deltaTime;
		}

		public virtual void Exit()
		{
			_targetNodeRoom = null;
		}

	}
}
