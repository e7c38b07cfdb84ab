/*
 * Moves and turns the drone's root in Update. While moving, it steps toward a fixed point or a
 * followed transform at the set speed and, with no locked target, turns toward the requested
 * rotation. On reaching the point it stops and calls the arrival callback once. A locked target
 * sets the facing each frame instead. The Start methods only change that state and the status text
 * that DebugStatus reports.
 */
using System;
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Drone
{
	/// <summary>
	/// An enemy drone's body: it flies to a point or after a transform, turns toward the target it
	/// has locked, and plays its shots (over at once: there is no shot animation here).
	/// </summary>
	public class DroneModel : MonoBehaviour, IDroneModel
	{
		/// <summary>
		/// Degrees per second; at 360 a half turn takes 0.5 s.
		/// </summary>
		public float TurnSpeed = 360f;

		private DestructibleActor _target;
		private Transform _moveTarget;
		private Vector3 _movePosition;
		private Quaternion _moveRotation;
		private float _moveSpeed;
		private bool _moving;
		private Action _onArrived;
		private string _status = "sleep";

		/// <summary>
		/// Looked up every frame; the parent Drone's transform is moved, so the whole unit travels
		/// rather than only this body.
		/// </summary>
		private Transform Root
		{
			get
			{
				var drone = GetComponentInParent<Drone>();
				return drone != null ? drone.transform : transform;
			}
		}

		public void StartSleep() { _moving = false; _status = "sleep"; }

		public void StartIdle() { _moving = false; _status = "idle"; }

		/// <summary>
		/// Clears the target so the body stops turning after death.
		/// </summary>
		public void StartDeath() { _moving = false; _target = null; _status = "dead"; }

		public void StartMoveToPosition(Vector3 target, Quaternion targetRotation, float speed, Action onArrived)
		{
			StartMove(null, target, targetRotation, speed, onArrived);
		}

		public void StartMoveToTransform(Transform target, Quaternion targetRotation, float speed, Action onArrived)
		{
			// target must not be null: its position is read at once, and later frames follow it.
			StartMove(target, target.position, targetRotation, speed, onArrived);
		}

		private void StartMove(Transform target, Vector3 position, Quaternion rotation, float speed, Action onArrived)
		{
			_moveTarget = target;
			_movePosition = position;
			_moveRotation = rotation;
			_moveSpeed = speed;
			_onArrived = onArrived;
			_moving = true;
			_status = "moving";
		}

		/// <summary>
		/// Calls onFinished before returning, since no shot animation is played.
		/// </summary>
		public void StartFiring(Action onFinished, bool isWeak)
		{
			if (onFinished != null) onFinished();
		}

		public void StopFiring() { }

		public void SetSpeed(float speed) { _moveSpeed = speed; }

		/// <summary>
		/// The easing of a stop is its animation's; there is none here.
		/// </summary>
		public void SetSmoothStop(bool smoothStopEnabled) { }

		public void LockTarget(DestructibleActor target) { _target = target; }

		public string DebugStatus() { return _status + (_target != null ? " at " + _target.name : string.Empty); }

		private void Update()
		{
			var root = Root;
			if (_moving)
			{
				if (_moveTarget != null) _movePosition = _moveTarget.position;
				// MoveTowards never overshoots: at speed 5 and 0.1 s it steps 0.5 units, and the
				// final step lands exactly on the point, so the equality test below succeeds. A
				// speed of 0 never arrives.
				root.position = Vector3.MoveTowards(root.position, _movePosition, _moveSpeed * Time.deltaTime);
				if (_target == null)
					root.rotation = Quaternion.RotateTowards(root.rotation, _moveRotation, TurnSpeed * Time.deltaTime);
				if (root.position == _movePosition)
				{
					_moving = false;
					_status = "idle";
					// Cleared before the call, so a new move started inside the callback keeps its
					// own callback.
					var onArrived = _onArrived;
					_onArrived = null;
					if (onArrived != null) onArrived();
				}
			}
			if (_target != null)
			{
				var direction = _target.aimPoint - root.position;
				// A zero direction is skipped because LookRotation can't face along it.
				if (direction != Vector3.zero)
					root.rotation = Quaternion.RotateTowards(root.rotation, Quaternion.LookRotation(direction), TurnSpeed * Time.deltaTime);
			}
		}
	}
}
