/*
 * Detects a tracked transform entering a box (Bounds) defined in this object's local space, and
 * calls a callback once per entry. EnableTrigger arms it and records where the target starts. Each
 * FixedUpdate first checks the current local position against Bounds. If that misses, it casts a
 * ray along the movement since the previous step, so a fast target that jumps across the box
 * between physics steps still counts. The callback runs only on the step a hit begins, and a miss
 * re-arms it. Gizmos draw the box darker while armed.
 */
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3.SentryGun
{
	public class GizmoTrigger : MonoBehaviour
	{
		private bool _triggered = false;
		private Action _onTriggered = null;
		private bool _enabled = false;
		private Transform _target = null;
		private Vector3 _previousTargetPosition = Vector3.zero;

		public Bounds Bounds;

		public void EnableTrigger(Transform target, Action onTriggered)
		{
			_triggered = false;
			_onTriggered = onTriggered;
			_enabled = true;
			_target = target;
			_previousTargetPosition = target.position;
		}

		public void DisableTrigger()
		{
			_enabled = false;
			_onTriggered = null;
		}

		private void FixedUpdate()
		{
			if (!_enabled)
			{
				return;
			}

			Vector3 targetPosition = transform.InverseTransformPoint(_target.position);
			bool hit = Bounds.Contains(targetPosition);
			if (!hit)
			{
				// The previous position is stored in world space and converted here, so both
				// points share the box's local frame even if this object moved.
				Vector3 previousPosition = transform.InverseTransformPoint(_previousTargetPosition);
				_previousTargetPosition = _target.position;
				Vector3 targetDirection = targetPosition - previousPosition;

				Ray ray = new Ray(previousPosition, targetDirection);
				float distance;
				// Comparing squared distance with sqrMagnitude keeps only intersections within the
				// segment travelled this step; e.g. a 2-unit move with the box 3 units ahead gives
				// 9 > 4, no hit.
				hit = Bounds.IntersectRay(ray, out distance) && ((distance * distance) <= targetDirection.sqrMagnitude);
			}

			if (hit)
			{
				// Without this guard the callback would fire on every step the target stays
				// inside.
				if (!_triggered)
				{
					if (_onTriggered != null)
					{
						_onTriggered();
					}
				}

				_triggered = true;
			}
			else
			{
				_triggered = false;
			}
		}

		private void OnDrawGizmos()
		{
			DrawGizmos(false);
		}

		private void OnDrawGizmosSelected()
		{
			DrawGizmos(true);
		}

		private void DrawGizmos(bool selected)
		{
			Gizmos.matrix = transform.localToWorldMatrix;
			if (_enabled)
			{
				Gizmos.color = new Color(0, 0, 0, 0.5f);
			}
			else
			{
				Gizmos.color = new Color(1, 1, 1, 0.5f);
			}
			if (selected)
			{
				Gizmos.DrawCube(Bounds.center, Bounds.extents);
			}
			else
			{
				Gizmos.DrawWireCube(Bounds.center, Bounds.extents);
			}
		}
	}
}
