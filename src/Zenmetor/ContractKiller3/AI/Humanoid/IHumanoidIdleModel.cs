/*
 * Idle-pose operations: actions and alert waving finish through callbacks, and look-at follows a
 * supplied position function until disabled.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	public interface IHumanoidIdleModel
	{
		void DoAction(IIdleActionDesc actionDesc, Action onComplete);
		void EnableLookAt(Func<Vector3> targeter);
		void DisableLookAt();
		void DoAlertWaving(Action onComplete);
	}
}
