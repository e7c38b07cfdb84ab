/*
 * Groups the upgrades of one tier with its store items by level. PlayerWeaponRef appends these
 * upgrades to its own list and stores the entity at index tier.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class WeaponUpgradeEntityRef : EntityRef
    {
		public WeaponUpgradeEntityRef()
		{

		}

		public List<WeaponUpgradeRef> upgrades;
		public List<StoreItemRef> upgradeStoreItemsByLevel;
		public int tier;

		public void AddUpgrade(WeaponUpgradeRef upgrade)
		{
			if (this.upgrades == null)
			{
				this.upgrades = new List<WeaponUpgradeRef>();
			}

			this.upgrades.Add(upgrade);
		}

		/// <summary>
		/// Resizes with order + 1 so that index order can be assigned; an item with a repeated
		/// order replaces the earlier one.
		/// </summary>
		public void AddUpgradeStoreItem(StoreItemRef storeItem)
		{
			if (this.upgradeStoreItemsByLevel == null)
			{
				this.upgradeStoreItemsByLevel = new List<StoreItemRef>();
			}

			ListUtils.Resize(this.upgradeStoreItemsByLevel, storeItem.order + 1);

			this.upgradeStoreItemsByLevel[storeItem.order] = storeItem;
		}
    }
}
