using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	/// <summary>
	/// The ray of a support drone's heal or shield shot: it leaves the drone along the given
	/// direction, bends toward the target's aim point, and on reaching it runs the shot's action
	/// and goes away.
	/// </summary>
	public class DronePlayerEffect : MonoBehaviour
	{
		public float Speed = 20f;
		public float TurnSpeed = 720f;
		public float ReachDistance = 0.2f;

		private Unit _target;
		private Action _onReached;
		private Vector3 _direction;

		public void Setup(Vector3 direction, Unit target, Action onReached)
		{
			_direction = direction.normalized;
			_target = target;
			_onReached = onReached;
		}

		private void Update()
		{
			if (_target == null)
			{
				Destroy(gameObject);
				return;
			}
			Vector3 toTarget = _target.aimPoint - transform.position;
			float step = Speed * Time.deltaTime;
			if (toTarget.magnitude <= Mathf.Max(step, ReachDistance))
			{
				transform.position = _target.aimPoint;
				var onReached = _onReached;
				_onReached = null;
				if (onReached != null)
					onReached();
				Destroy(gameObject);
				return;
			}
			_direction = Vector3.RotateTowards(_direction, toTarget.normalized, TurnSpeed * Mathf.Deg2Rad * Time.deltaTime, 0f);
			transform.position += _direction * step;
		}
	}
}
