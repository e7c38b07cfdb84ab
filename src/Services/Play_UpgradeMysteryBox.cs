/*
 * Buys and opens a mystery box. Currency is charged and the item source logged before the request,
 * which is sent after the netflow queue flushes. The reply lists dropped store item ids; each
 * becomes a pair of the id and an action that grants that reward through rules. onComplete
 * receives these pairs, so its receiver decides when rewards are applied. Box content and each
 * drop are then logged, tagged with the purchase's transaction GUID.
 */
namespace Services
{
	using System;
	using System.Collections.Generic;
	using Zenmetor.StringInterning;
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.ContractKiller3.Game.Server;
	using UnityEngine;

	public partial class Play
	{
		public void BuyAndOpenMysteryBox(StoreItemRef sItem, string currency, long price, bool withConversion, System.Action<List<KeyValuePair<string, System.Action>>> onComplete)
		{
			DialogWait.ShowModal();

			TierCoefficientsRef tierCoefficientsRef = GetTierCoeffForItem(sItem, null);
			rules.ConsumeCurrency(sItem, currency, price, withConversion, tierCoefficientsRef, null, null);

			// The GUID is read before the request so that drop analytics in the reply share the
			// box purchase's transaction id.
			string transactionGUID = Analytics.Calculator.GetSINK_GUID(sItem.item.id);

			Env.gameAnalytics.ECO__ITEM_SOURCE(sItem, Zenmetor.ContractKiller3.Game.Server.EventSource.Store);
			Env.netflow.FlushOperationsQueue(delegate
			{
				Env.cgs.SendCmd_buyAndOpenMysteryBox(new Cmd_buyAndOpenMysteryBox.Request.Parameters
				{
					currencyType = currency,
					currencyAmount = price,
					itemId = sItem.id,
					withConversion = withConversion
				}, delegate (Cmd_buyAndOpenMysteryBox.Response s)
				{
					DialogWait.HideModal();
					List<KeyValuePair<string, System.Action>> storeItems = new List<KeyValuePair<string, System.Action>>();
					foreach (string item in s.droppedItems)
					{
						Debug.LogWarning(item);
						StoreItemRef rewardItem = reference.Get<StoreItemRef>(item);
						// Each action captures its own rewardItem, so invoking it grants that
						// drop; nothing here runs the actions, only the receiver of onComplete
						// does.
						var rewardAction = new System.Action(() => { rules.GiveRewardForMysteryBox(rewardItem.id, sItem.item.id); });
						storeItems.Add(new KeyValuePair<string, System.Action>(item, rewardAction));
					}

					LangUtils.InvokeEvent(onComplete, storeItems);
					Env.netflow.EnableAutoResolver();
					Env.gameAnalytics.CUSTOM__MBOX_CONTENT(sItem.item.id);

					foreach (string wonItem in s.droppedItems)
					{
						StoreItemRef potential = reference.Get<StoreItemRef>(wonItem);
						Env.gameAnalytics.CUSTOM__DROP_CONTENT(sItem.item.id, potential.item.id);
						if (potential != null && Env.store.CanBeAdded(potential.item.id))
						{
							EntityRef entity = reference.Get<EntityRef>(potential.item.id);
							// Currency drops are logged as currency acquired, with the drop's
							// amount; other drops are logged as item sources with an economy
							// context holding the item, category and amount.
							if (entity is CurrencyRef)
							{
								Analytics.Calculator.SetSINK_GUID(entity.id, transactionGUID);
								Env.gameAnalytics.ECO__CURRENCY_ACQUIRED(potential.Get_amount(), entity.id, Zenmetor.ContractKiller3.Game.Server.EventSource.MysteryBox, null, sItem.item.id);
							}
							else
							{
								Analytics.Calculator.SetSINK_GUID(potential.item.id, transactionGUID);
								Analytics.EconomyContext context = new Analytics.EconomyContext()
								{
									purchasedItemRef = potential.item,
									storeItemRef = potential,
									itemId = potential.item.id,
									itemCategoryId = potential.Get_category_id(),
									itemAmount = potential.Get_amount()
								};
								Env.gameAnalytics.ECO__ITEM_SOURCE(context, Zenmetor.ContractKiller3.Game.Server.EventSource.MysteryBox, sItem.item.id);
							}
						}
					}
				});
			});
		}
	}
}
