/*
 * Firing control while moving: fires at an interval with a per-shot callback, or idles.
 */
using System;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	public interface IHumanoidMotionShootingModel
	{
		void StartFiring(float shotInterval, Action onShot);
		void StartIdle();
	}
}
