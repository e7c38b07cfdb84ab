/*
 * Sentry gun audio placed at a settable world position, with start and stop pairs for activation,
 * spin and turning, plus Die; being IDisposable, it is released through Dispose.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun;

public interface ISentryGunSoundModel : IDisposable
{
	Vector3 Position { get; set; }

	void Activate();

	void Deactivate();

	void SpinUp();

	void StartSteadySpin();

	void StopSteadySpin();

	void SpinDown();

	void StartTurning();

	void EndTurning();

	void Die();
}
