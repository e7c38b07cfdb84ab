using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The weapon of an enemy drone, set up from the drone's ref and fired at a point.
	/// </summary>
	public abstract class IDroneWeapon : AmmoWeapon
	{
		public abstract void Init(DroneRef droneRef);

		public virtual void MakeShotToTarget(Vector3 target, float damageMultiplier = 1f)
		{
			MakeShot((target - firingPosition).normalized, damageMultiplier);
		}
	}
}
