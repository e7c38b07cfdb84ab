/*
 * Offers a chapter's early unlock for purchase while counting down to its unlock date. Create sets
 * the recommended flag and calls Init, then InitChapterState looks up the chapter's unlock store
 * item, and InitPlate builds the buy button and reward plates. Update refreshes the timer through
 * DoRarely and destroys the dialog once the date passes. A buy tap goes through TryToBuy, whose
 * Buy callback logs analytics, performs the kind-specific purchase, sends MessageItemBought and
 * destroys the dialog. DestroyContent invokes the caller's action.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Services;
using static Zenmetor.ContractKiller3.Utils;

namespace Zenmetor.ContractKiller3
{
	public class EarlyUnlockDialog : ModalDialogContent {

		const string RESOURCE_PATH = "GUI/Common/Prefabs/EarlyUnlockDialog";
		const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventRewardPartPlateLarge";
		
		public Transform		buyButtonPlace;
		public UITimer			timer;
		public EventRewards		itemsPlates;
		
		ChapterRef		_chapter;
		StoreItemRef	_earlyUnlockItem;
		bool			_isRecommendedDialog;
		
		DoRarely _timerDoRarely = new DoRarely();
		
		Action _onDestroyAction;
		

		//show new state(if needed)
		void InitPlate(StoreItemRef item)
		{
			_earlyUnlockItem = item;
			if(this._earlyUnlockItem != null)
			{
				StoreBuyButton.CreateButton(_earlyUnlockItem, this.buyButtonPlace, OnBuyTapped);
				
				//convert item into list
				List<StoreItemRef> rewards = new List<StoreItemRef>();
				if(_earlyUnlockItem is ItemPackRef)
				{
					//unpack
					foreach(var packItem in ((ItemPackRef)_earlyUnlockItem).storeItems)
					{
						// Only the first three pack items become plates; a pack of five shows
						// three.
						if(rewards.Count() >= 3)
							break;
							
						rewards.Add(packItem);
					}
				}
				else
				{
					rewards.Add(_earlyUnlockItem);
				}
				
				this.itemsPlates.Init(rewards, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
			}
		}
		
		
		void InitChapterState(ChapterRef chapter)
		{
			this._chapter = chapter;
			
			// Without an unlock item id no buy button or plates are built, but _chapter is set, so
			// the timer still runs.
			if(!Zenmetor.StringInterning.InternedString.IsNullOrEmpty(chapter.Get_unlock_store_item_id()))
			{
				this.InitPlate(Env.play.reference.Find<StoreItemRef>(chapter.Get_unlock_store_item_id()));
			}
		}
		
		public static EarlyUnlockDialog Create(ChapterRef chapter, Action onDestroyAction = null, bool isRecommendedDialog = true)
		{
			var result = ModalDialog.CreateFrom(EarlyUnlockDialog.RESOURCE_PATH) as EarlyUnlockDialog;
			
			result._isRecommendedDialog = isRecommendedDialog;
			result.Init();
			result.InitChapterState(chapter);
			
			result._onDestroyAction = onDestroyAction;
			
			return result;
		}
		
		public override void DestroyContent()
		{
			base.DestroyContent();
			
			LangUtils.InvokeEvent(this._onDestroyAction);
		}
		
		void Update()
		{
			
			// Throttled through DoRarely rather than updating every frame.
			if (_chapter != null && _timerDoRarely.DoEvery(1))
			{
				var now = Env.serverTime.UtcNow;
				// With 90.7 seconds left the timer shows 90, because the cast truncates. The
				// dialog closes once now passes the unlock date.
				if (now <= _chapter.Get_unlock_date_utc())
				{
					var timeLeft = _chapter.Get_unlock_date_utc() - now;
					timer.UpdateTimer((int)timeLeft.TotalSeconds);
				}
				else
				{
					Destroy();
				}
				
			}
		}
		
		void OnBuyTapped(string currency, long price)
		{
			// Buy is passed as the completion callback; the purchase itself happens there, not
			// here.
			Env.play.TryToBuy(_earlyUnlockItem, currency, price, true, this.Buy);
			
		}
		
		void Buy(StoreItemRef item, string currency, long price, bool withConversion)
		{
			if(_isRecommendedDialog)
			{
				Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(_chapter.id, _earlyUnlockItem);
			}
			//early unlock item
			//can be anything, and there is sense to farther categorize
			if(item is ItemPackRef)
			{
				Env.play.BuyItemPack(item as ItemPackRef, currency, price, withConversion);
			}
			else
			if(item.item is EarlyUnlockItemRef)
			{
				Env.play.BuyRegionUnlock(item, currency, price, withConversion);
			}
			else
			if(item.item is ArmorRef)
			{
				Env.play.BuyArmor(item, currency, price, withConversion);
			}
			else
			if(item.item is PlayerWeaponRef)
			{
				Env.play.BuyWeapon(item, currency, price, withConversion);
			}
			else
			if(item.item is ICountableRef)
			{
				Env.play.BuyCountable(item, currency, price, withConversion);
			}
			
			GameMessenger.Get<MessageItemBought>().Send(item.id, currency);
			
			Destroy();
		}


	}
}
