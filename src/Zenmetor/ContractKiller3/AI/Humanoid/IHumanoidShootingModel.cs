/*
 * Stationary shooting model: fires at an interval with a callback per shot, reloads for a set
 * duration, and aims the root rotation through a settable position function.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	public interface IHumanoidShootingModel
	{
		void StartFiring(float shotInterval, Action onShot);
		void StartIdle();
		void DoReload(float duration, Action onComplete);

		Func<Vector3> rootRotationTargeter { set; }
	}
}
