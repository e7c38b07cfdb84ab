/*
 * Handles store purchases. Each method charges currency locally through rules.ConsumeCurrency,
 * using the item's tier coefficient, then applies the purchase and sends the matching server
 * command with the currency, price, item id and conversion flag. Countables, region unlocks and
 * item packs are applied at once, before the request. Weapon upgrades hold a modal wait and send
 * only after the netflow queue flushes. They apply the upgrade, record analytics and run the
 * callback only when the server replies.
 */
namespace Services
{
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Model;
	using UnityEngine;

	public partial class Play
	{
		public void BuyCountable(StoreItemRef item, string currency, long price, bool withConversion)
		{
			// The tier coefficient is looked up before charging and is passed to ConsumeCurrency
			// along with the price; plain items pass no upgrade or weapon.
			TierCoefficientsRef tierCoefficientsRef = GetTierCoeffForItem(item, null);
			rules.ConsumeCurrency(item, currency, price, withConversion, tierCoefficientsRef, null, null);
			// The item is added with EventSource.Store as its source, and the server call below
			// has no reply handler.
			rules.AddBoughtCountable(item, true, Zenmetor.ContractKiller3.Game.Server.EventSource.Store);
			Env.cgs.SendCmd_buyCountable(new Zenmetor.ContractKiller3.Game.Server.Cmd_buyCountable.Request.Parameters
			{
				currencyType = currency,
				currencyAmount = price,
				itemId = item.id,
				withConversion = withConversion
			});
		}

		public void BuyRegionUnlock(StoreItemRef item, string currency, long price, bool withConversion)
		{
			TierCoefficientsRef tierCoefficientsRef = GetTierCoeffForItem(item, null);
			rules.ConsumeCurrency(item, currency, price, withConversion, tierCoefficientsRef, null, null);
			rules.BuyEarlyUnlock(item);


			Env.cgs.SendCmd_buyRegionUnlock(new Zenmetor.ContractKiller3.Game.Server.Cmd_buyRegionUnlock.Request.Parameters
			{
				currencyType = currency,
				currencyAmount = price,
				itemId = item.id,
				withConversion = withConversion
			}, delegate
			{
			});
		}

		public void BuyWeaponUpgrade(PlayerWeaponRef weapon, WeaponUpgradeRef upgrade, StoreItemRef sItem, string currency, long price, bool withConversion, System.Action finishBuyProcedure)
		{
			DialogWait.ShowModal();

			// The watchdog entry for this weapon and upgrade pair picks the analytics path. With
			// no entry and an addable upgrade, a timed-upgrade record starts. With an existing
			// entry, the buy counts as speeding up a running upgrade.
			Zenmetor.ContractKiller3.Game.Server.WatchdogItem wdItem = Env.watchdog.GetItem(rules.GetWatchdogItemIdForWeaponUpgrade(weapon, upgrade));
			if (wdItem == null && rules.CanAddUpgradeItem(weapon, upgrade))
			{
				Analytics.Calculator.BeginUpgradeWithTimer(true);
			}

			if (wdItem != null)
			{
				Analytics.Calculator.SetSpeedUpgrade(upgrade);
			}

			TierCoefficientsRef tierCoefficientsRef = GetTierCoeffForItem(weapon, null);
			rules.ConsumeCurrency(sItem, currency, price, withConversion, tierCoefficientsRef, upgrade, weapon);

			// The command is sent only from the flush callback, after queued operations. The modal
			// wait shown above stays up until the reply handler hides it.
			Env.netflow.FlushOperationsQueue(delegate
			{
				Env.cgs.SendCmd_buyWeaponUpgrade(new Zenmetor.ContractKiller3.Game.Server.Cmd_buyWeaponUpgrade.Request.Parameters
				{
					currencyType = currency,
					currencyAmount = price,
					itemId = sItem.id,
					upgradableItemId = weapon.id,
					upgradeId = upgrade.id,
					withConversion = withConversion
				}, delegate (Zenmetor.ContractKiller3.Game.Server.Cmd_buyWeaponUpgrade.Response s)
				{
					Env.serverTime.UpdateServerTime(s.serverTime);
					DialogWait.HideModal();
					// Whether the upgrade applies at once or runs on a timer is decided from the
					// store item and currency. Server time is updated first, so UtcNow below
					// reflects the reply.
					bool instantAdded = rules.CanUpgradeInstantAdded(sItem, currency);
					if(instantAdded)
					{
						Analytics.Calculator.EndUpgradeWithTimer(true, true);
					}
					rules.BuyWeaponUpgrade(weapon, upgrade, sItem, Env.serverTime.UtcNow, instantAdded);

					// Timed upgrades are registered with the weapon id; instant ones only refresh
					// the list of upgrades started with a timer.
					if (instantAdded == false)
					{
						AddUpgradeWithTimer(upgrade.id, weapon.id);
					}
					else
					{
						UpdateUpgradesStartedWithTimer();
					}

					Env.gameAnalytics.ECO__ITEM_SOURCE(Env.gameAnalytics.CreateContextFrom(sItem, upgrade, weapon), Zenmetor.ContractKiller3.Game.Server.EventSource.Store);

					if (finishBuyProcedure != null)
					{
						finishBuyProcedure();
					}

					// Auto-resolving is turned back on last, after state, analytics and the finish
					// callback.
					Env.netflow.EnableAutoResolver();
				});
			});
		}

		public void BuyItemPack(ItemPackRef itemPack, string currency, long price, bool withConversion)
		{
			TierCoefficientsRef tierCoefficientsRef = GetTierCoeffForItem(itemPack, null);
			rules.ConsumeCurrency(itemPack, currency, price, withConversion, tierCoefficientsRef, null, null);
			rules.AddBoughtItemPack(itemPack);

			Env.cgs.SendCmd_buyItemPack(new Zenmetor.ContractKiller3.Game.Server.Cmd_buyItemPack.Request.Parameters
			{
				currencyType = currency,
				currencyAmount = price,
				itemId = itemPack.id,
				withConversion = withConversion
			}, delegate
			{
			});
		}
	}
}
