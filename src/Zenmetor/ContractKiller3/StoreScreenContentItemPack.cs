/*
 * Shows an item pack in the store. Activation casts the current store item to ItemPackRef and
 * rebuilds a single content plate under ItemsContainer. The plate plays a move-in animation and
 * can ask the screen to reopen through its callback. _plates tracks created plates so that
 * RemoveAllItems, called before repopulating and on deactivation, can remove them.
 */
using System.Collections.Generic;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenContentItemPack : StoreScreenContent
	{
		
		public Transform ItemsContainer;

		private ItemPackRef _item;

		private readonly List<ItemPackContentPlate> _plates = new List<ItemPackContentPlate>();

		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			// This matches on the store item's own type, not on storeItem.item as the other panels
			// do.
			return storeItem is ItemPackRef;
		}
		
		protected override void OnActivate()
		{
			base.OnActivate();

			_item = cwl as ItemPackRef;
			Init();
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			RemoveAllItems();
		}
		
		protected override void OnBuy(string currency, long price)
		{
			Env.play.TryToBuy(_item, currency, price);
		}

		protected override void Awake()
		{
			base.Awake();

		}
		
		private void Init()
		{
			PopulateItems();
			SetupBuyButton();
		}
		
		private void PopulateItems()
		{
			RemoveAllItems();

			ItemPackContentPlate plate = ItemPackContentPlate.Create();
			plate.gameObject.PlaceUnder(ItemsContainer);
			
			plate.Init(_item, 1400, () =>
				OnReopenInvoked());
			
			plate.gameObject.GetComponent<UIAnimationMoveHere>().SetSkipFrame(2).Play();
			
			_plates.Add(plate);
			
		}
		
		private void RemoveAllItems()
		{
			_plates.ForEach((p) => p.Remove());
			_plates.Clear();
		}
		
		private void SetupBuyButton()
		{
		}
		
		private void HideBuyButton()
		{
		}
	}
}
