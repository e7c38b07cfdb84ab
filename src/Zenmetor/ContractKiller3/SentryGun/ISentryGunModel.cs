/*
 * Commands a sentry gun model into sleep, idle, shoot or death, and turns it toward a point with
 * callbacks for when rotation begins and when the target is reached.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun;

public interface ISentryGunModel
{
	void StartSleep();

	void StartIdle();

	void StartShoot(float shotInterval, Action onShot);

	void StartDeath();

	void Rotate(Vector3 target, float duration, Action onBeginRotation, Action onTargeted);

	string DebugStatus();
}
