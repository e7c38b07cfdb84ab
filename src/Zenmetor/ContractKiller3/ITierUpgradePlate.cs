/*
 * Base for tier plates that an upgrades screen sets up and later refreshes.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public abstract class ITierUpgradePlate : MonoBehaviour
	{
		public abstract void Init(UpgradesScreen screen, Model.UpgradeRef upgrade);
		public abstract void UpdateView();
	}
}
