/*
 * Store plate for a clan base map that shows owned, equipped and locked markers from the clan
 * inventory. For maps with a craft recipe it shows either a can-craft-now badge or a
 * gathered/needed parts count. When the map is neither owned nor craftable now, GetPurchaseItem
 * swaps the sold item for a buyable craft part of the recipe's first ingredient, so lock state and
 * sale display follow that part. Outside a clan an empty inventory is used, so no map counts as
 * owned.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class ClanMapItemPlate : StoreItemPlate
	{
		public UnityEngine.GameObject Owned;
		public UnityEngine.GameObject Equipped;
		public UnityEngine.GameObject Locked;
		public UIButton BorderButton;
		public Color BorderButtonColorRegular = UIUtil.ColorRGBA255(60, 156, 198, 255);
		public Color BorderButtonColorCrafted = UIUtil.ColorRGBA255(255, 195, 00, 255);
		public Color UnequippablePowerColor;

		public LabelLocalization NameLabel;
		public GameObject CraftBlock;
		public GameObject CanBeCraftedNowBadge;
		public LabelLocalization CraftPartsLabel;
		public GameObject CraftParts;

		
		public static ClanMapItemPlate Create()
		{
			return UIElement.Create<ClanMapItemPlate>("GUI/Menu/Prefabs/Store/ClanMapItemPlate");
		}

		protected override void UpdateContent()
		{
			base.UpdateContent();

			bool isInClan = Env.clan.rules.IsInClan();
			ClanInventoryData clanInventory = !isInClan ? new ClanInventoryData() : Env.clan.rules.GetClanState().clanInventory;
			string mapId = (string)Item.item.id;
			bool possesed = clanInventory.HasBaseMap(mapId);
			bool isEquipped = possesed && string.Equals(clanInventory.GetEquippedBaseMap(), mapId);
			Equipped.SetActive(isEquipped);
			// Owned and Equipped are exclusive, so an equipped map shows only the Equipped marker.
			Owned.SetActive(isEquipped ? false : possesed);
			// Holds the ingredients-on-hand result, which is passed to GetPurchaseItem as its
			// canBeCraftedNow argument.
			bool isLockedForBuy = Env.store.IsEnoughIngredients(Item.craftRecipe);
			StoreItemRef purchaseItem = GetPurchaseItem(possesed, isLockedForBuy);
			// Only unowned maps can show the lock, and the lock is judged on the purchase item,
			// which may be a craft part rather than the map.
			bool locked = !possesed && Env.store.IsPurchaisingLocked(purchaseItem);
			Locked.SetActive(locked);

			NameLabel.nonLocalizedText = Env.play.GetLocalizedName(Item);

			bool hasRecipe = Item.craftRecipe != null;
			BorderButton.defaultColor = !hasRecipe ? BorderButtonColorRegular : BorderButtonColorCrafted;
			CraftBlock.SetActive(!possesed && Item.craftRecipe != null); 

			if (Item.craftRecipe != null)
			{
				CanBeCraftedNowBadge.SetActive(isLockedForBuy);
				CraftParts.SetActive(!isLockedForBuy);

				long amount = Env.play.GetAvailableIngredientsCount(Item.craftRecipe);
				int needed = Env.play.GetSumIngedientsCount(Item.craftRecipe);
				// Caps the shown count at the needed total, e.g. 7 parts held against 5 needed
				// shows 5/5.
				amount = (long)Mathf.Min(amount, needed);

				CraftPartsLabel.nonLocalizedText = String.Format("{0}/{1}", amount, needed);
			}
		}

		private StoreItemRef GetPurchaseItem(bool possesed, bool canBeCraftedNow)
		{
			StoreItemRef result = Item;
			
			// Only an unowned map whose recipe can't be crafted yet redirects the sale, and only
			// the first ingredient's part is looked up.
			if (!possesed && !canBeCraftedNow && Item.craftRecipe != null)
			{
				List<StoreItemRef> composite = Env.play.GetStoreItemsInCategoryFor(Env.play.reference.Get<EntityRef>(Item.craftRecipe.ingredients[0].craftPartId), Item.Get_category_id());
				// Takes the first store item for that part that is available for buy; if none is
				// found, the map itself stays the result.
				StoreItemRef craftPartRef = composite.Find(si => Env.play.IsCraftPartStoreItemAvailableForBuy(si));
				if (craftPartRef != null)
				{
					result = craftPartRef;
				}
			}

			return result;
		}

		public override void RefreshSale()
		{
			var mapId = Item.item.id;
			bool isInClan = Env.clan.rules.IsInClan();
			// A null inventory outside a clan is handled by the possesed check on the next line.
			ClanInventoryData clanInventory = !isInClan ? null : Env.clan.rules.GetClanState().clanInventory;
			bool possesed = clanInventory != null && clanInventory.HasBaseMap(mapId);
			bool isCraftableNow = Env.store.CanBeCraftedNow(Item);

			StoreItemRef purchaseItem = GetPurchaseItem(possesed, isCraftableNow);

			// Craftability here comes from Env.store.CanBeCraftedNow; when it holds the sale
			// display is disabled, otherwise the sale shown is for the purchase item.
			if (isCraftableNow)
			{
				DisableSale();
			}
			else
			{
				RefreshSale(purchaseItem);
			}
		}
	}
}
