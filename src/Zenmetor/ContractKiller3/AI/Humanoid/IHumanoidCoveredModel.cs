/*
 * Operations for a humanoid in cover, each finishing through callbacks; weapon switching reports
 * the switch and the end separately.
 */
using System;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	public interface IHumanoidCoveredModel
	{
		void DoReload(Action onComplete);
		void DoIdleAnim(Action onComplete);
		void DoSwitchWeapon(Action onWeaponSwitched, Action onComplete);
	}
}
