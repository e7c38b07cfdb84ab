/*
 * Finishes a watchdog entry and reacts to the upgrade it stood for. The entry id is read first as
 * a weapon and upgrade pair, or else as a store item id whose item is an upgrade. Rules then
 * finish the entry. A weapon upgrade sends MessageWeaponUpgradeBought, and a base upgrade
 * refreshes the supply collector's base descriptor.
 */
namespace Services
{
	using Zenmetor.StringInterning;
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Model;
	using UnityEngine;

	public partial class Play
	{
		public void FinishWatchdogForItem(Zenmetor.ContractKiller3.Game.Server.WatchdogItem item)
		{
			UpgradeRef upgradeRef = null;
			EntityRef weaponRef = null;
			StoreItemRef storeItem = null;

			if (TryReadWatchdogItemAsWeaponUpgrade(item.Id, out weaponRef, out upgradeRef) == false)
			{
				storeItem = reference.Find<StoreItemRef>(item.Id);

				if (storeItem != null)
				{
					upgradeRef = storeItem.item as UpgradeRef;
				}
			}

			if (storeItem != null && upgradeRef != null)
			{
				// Timer analytics are closed only for store-item entries, since the weapon-pair
				// path leaves storeItem null. The upgrade counts as skipped when time since
				// startup exceeds the item's timer value.
				bool isSkiped = Env.realTime.SinceStartup > storeItem.Get_timer();
				Analytics.Calculator.EndUpgradeWithTimer(upgradeRef is WeaponUpgradeRef, isSkiped);
			}

			rules.FinishWatchdogForItem(item);

			if (upgradeRef != null)
			{
				if (upgradeRef is WeaponUpgradeRef)
				{
					GameMessenger.Get<MessageWeaponUpgradeBought>().Send(weaponRef as PlayerWeaponRef, upgradeRef as WeaponUpgradeRef);
				}
				else if (upgradeRef is BaseUpgradeRef)
				{
					Env.supplyCollector.UpdateBaseDescriptor();
				}
			}
		}
		
		public bool TryReadWatchdogItemAsWeaponUpgrade(string wdItemId, out EntityRef upgradableItem, out UpgradeRef upgrade)
		{
			upgradableItem = null;
			upgrade = null;
			// When the rules return at least two parts, the first is looked up as a weapon and the
			// second as a weapon upgrade; success needs both to be found.
			string[] itemData = rules.TryGetWatchdogItemAsWeaponUpgradeData(wdItemId);
			if (itemData.Length > 1)
			{
				upgradableItem = reference.Find<PlayerWeaponRef>(itemData[0]);
				upgrade = reference.Find<WeaponUpgradeRef>(itemData[1]);
				return upgradableItem != null && upgrade != null;
			}
			return false;
		}
	}
}
