/*
 * Returns true when none of the base upgrades of the equipped base unit set has children; an empty
 * list also gives true.
 */
namespace Services
{
	using System.Collections.Generic;
	using System.Linq;
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Model;

	public partial class Play
	{
		public bool AreAllBaseUpgradesCompleted()
		{
			List<BaseUpgradeRef> upgrades = rules.gameState.Inventory.GetUpgrades(rules.gameState.Inventory.GetEquippedBaseUnitSet()).GetUpgradesRef<BaseUpgradeRef>(reference);

			return upgrades.Any(u => u.Children.Count > 0) == false;
		}
	}
}
