using System;
using System.Collections.Generic;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenContentMysteryBox : StoreScreenContent
	{
		public StoreBuyButton StoreBuyButtonNormal;
		public GameObject ClaimButton;

		/// <summary>
		/// Raised when the box is spun, before it is bought, and when its reward is claimed.
		/// </summary>
		public event Action onSpin;
		public event Action onClaim;

		/// <summary>
		/// When set, a spin raises onSpin but buys nothing; the tutorial then spins the box itself.
		/// </summary>
		public bool SkipBuyRoutine;

		private List<KeyValuePair<string, Action>> _rewards = new List<KeyValuePair<string, Action>>();

		/// <summary>
		/// Handles mystery boxes that are not marked as coming soon.
		/// </summary>
		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			return storeItem is MysteryBoxRef && !storeItem.Get_coming_soon();
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			OnRefresh();
		}

		/// <summary>
		/// A spun box shows its claim button instead of its buy button until its rewards are
		/// claimed.
		/// </summary>
		protected override void OnRefresh()
		{
			base.OnRefresh();
			ClaimButton.SetActive(_rewards.Count > 0);
			StoreBuyButtonNormal.gameObject.SetActive(_rewards.Count == 0);
			StoreBuyButtonNormal.InitRegular(storeItem, OnBuy);
		}

		protected override void OnBuy(string currency, long price)
		{
			// The flag is read before onSpin, whose handler may clear it.
			bool skip = SkipBuyRoutine;
			onSpin.InvokeEvent();
			if (skip)
			{
				Refresh();
				return;
			}
			Env.play.TryToBuy(storeItem, currency, price, true, Buy);
		}

		protected void Buy(StoreItemRef item, string currency, long price, bool withConversion)
		{
			Env.play.BuyAndOpenMysteryBox(item, currency, price, withConversion, rewards =>
			{
				_rewards = rewards;
				GameMessenger.Get<MessageItemBought>().Send(item.id, currency);
				Refresh();
			});
		}

		/// <summary>
		/// Shows the given item as the spin's result; its reward is granted by the caller, so
		/// claiming it gives nothing.
		/// </summary>
		public void SimulateSingleSpin(string itemId)
		{
			_rewards = new List<KeyValuePair<string, Action>> { new KeyValuePair<string, Action>(itemId, null) };
		}

		/// <summary>
		/// Called by the claim button: grants the rewards of the last spin.
		/// </summary>
		public void OnClaimPressed()
		{
			foreach (var reward in _rewards)
				reward.Value.InvokeEvent();
			_rewards.Clear();
			onClaim.InvokeEvent();
			Refresh();
			OnRefreshInvoked();
		}
	}
}
