/*
 * Buys a base upgrade. It shows a modal wait, starts upgrade analytics, charges currency locally,
 * and sends the purchase once the netflow queue flushes. The reply updates server time and applies
 * the upgrade either at once or on a timer for the equipped base unit set. It then logs the item
 * source, runs the finish callback and turns auto-resolving back on.
 */
namespace Services
{
	using System;
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.ContractKiller3.Game.Server;

	public partial class Play
	{
		public void BuyBaseUpgrade(StoreItemRef sItem, string currency, long price, bool withConversion, System.Action finishBuyProcedure)
		{
			DialogWait.ShowModal();

			Zenmetor.ContractKiller3.Game.Server.WatchdogItem wdItem = Env.watchdog.GetItem(sItem.id);
			// Here the watchdog entry is keyed by the store item id. With no entry and an addable
			// upgrade, a timed-upgrade record begins. With an existing entry, the buy counts as
			// speeding up the running upgrade.
			if (wdItem == null && Env.store.CanBeAdded(sItem.item.id, (sItem.item as BaseUpgradeRef).upgradable_item_id))
			{
				Analytics.Calculator.BeginUpgradeWithTimer(false);
			}

			if (wdItem != null)
			{
				Analytics.Calculator.SetSpeedUpgrade(sItem.item as UpgradeRef);
			}

			TierCoefficientsRef tierCoefficientsRef = GetTierCoeffForItem(sItem, null);
			rules.ConsumeCurrency(sItem, currency, price, withConversion, tierCoefficientsRef, null, null);

			Env.netflow.FlushOperationsQueue(delegate
			{
				Env.cgs.SendCmd_buyBaseUpgrade(new Cmd_buyBaseUpgrade.Request.Parameters
				{
					currencyType = currency,
					currencyAmount = price,
					itemId = sItem.id,
					withConversion = withConversion
				}, delegate (Cmd_buyBaseUpgrade.Response s)
				{
					Env.serverTime.UpdateServerTime(s.serverTime);

					DialogWait.HideModal();
					// Instant upgrades close the timer analytics record right away; timed ones are
					// registered with AddUpgradeWithTimer for the equipped base unit set instead.
					bool instantAdded = rules.CanUpgradeInstantAdded(sItem, currency);
					if(instantAdded)
					{
						Analytics.Calculator.EndUpgradeWithTimer(false, true);
					}
					rules.BuyBaseUpgrade(sItem, Env.serverTime.UtcNow, instantAdded);

					if (instantAdded == false)
					{
						AddUpgradeWithTimer(sItem.item.id, rules.gameState.Inventory.GetEquippedBaseUnitSet());
					}
					else
					{
						UpdateUpgradesStartedWithTimer();
					}

					Env.gameAnalytics.ECO__ITEM_SOURCE(sItem, Zenmetor.ContractKiller3.Game.Server.EventSource.Store);

					if (finishBuyProcedure != null)
					{
						finishBuyProcedure();
					}

					Env.netflow.EnableAutoResolver();
				});
			});
		}
	}
}
