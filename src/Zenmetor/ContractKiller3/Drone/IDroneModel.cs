/*
 * Drone movement and combat commands. Moves report arrival and firing reports its end through
 * callbacks, and a target can be locked before firing.
 */
using System;
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Drone
{
	public interface IDroneModel
	{
		void StartSleep();
		void StartIdle();
		void StartDeath();

		void StartMoveToPosition(Vector3 target, Quaternion targetRotation, float speed, Action onArrived);

		void StartFiring(Action onFinished, bool isWeak);

		void StopFiring();

		void SetSpeed(float speed);

		void SetSmoothStop(bool smoothStopEnabled);

		/// <summary>
		/// Same as StartMoveToPosition but aims at a Transform instead of a fixed point.
		/// </summary>
		void StartMoveToTransform(Transform target, Quaternion targetRotation, float speed, Action onArrived);

		void LockTarget(DestructibleActor target);

		string DebugStatus();
	}
}
