/*
 * Store plate for a body skin. It first runs the shared power, level and stars update, then sets
 * the owned, equipped and locked badges from the inventory. The border button's default colour
 * marks whether the skin has a craft recipe. A craftable skin that is not yet owned shows either a
 * craft-ready badge or a parts counter, and the counter's backing is tinted by whether the store
 * reports a redirect for the item.
 */
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class SkinItemPlate : StoreItemPlate
	{
		public GameObject Owned;
		public GameObject Equipped;
		public GameObject Locked;

		public UIButton BorderButton;
		public Color BorderButtonColorRegular = UIUtil.ColorRGBA255(0x3C, 0x9C, 0xC6, 0xFF);
		public Color BorderButtonColorCrafted = UIUtil.ColorRGBA255(0xFF, 0xC3, 0x00, 0xFF);

		public Color UnequippablePowerColor;
		public GameObject CanBeCraftedNowBadge;
		public LabelLocalization CraftPartsLabel;
		public GameObject CraftParts;

		public UISprite PartsBack;
	    public Color PartsBackColorGrey = UIUtil.ColorRGBA255(0x5c, 0x62, 0x60, 0xff);
	    public Color PartsBackColorOrange = UIUtil.ColorRGBA255(0x6f, 0x59, 0, 0xff);

		public static SkinItemPlate Create()
		{
			return UIElement.Create<SkinItemPlate>("GUI/Menu/Prefabs/Store/SkinItemPlate");
		}

		protected override void UpdateContent()
		{
			base.UpdateContent();
			// Assumes Env.play and its rules are set, because the base UpdateContent reads them as
			// well.
			var inventory = Env.play.rules.gameState.Inventory;

			string id = (string)Item.item.id;
			bool isOwned = inventory.HasBodySkin(id);
			bool isEquipped = string.Equals(inventory.GetEquippedBodySkin(), id);
			bool skinWeCanCraft = Item.craftRecipe != null;

			Equipped.SetActive(isEquipped); 
			// When the skin is equipped the Owned badge is hidden, so at most one of the two
			// shows.
			Owned.SetActive(isEquipped ? false : isOwned);
			// A skin is locked only if it is not owned, the store locks its purchase, and it has
			// no craft recipe. A craftable skin is never shown as locked.
			bool isLocked = !isOwned && Env.store.IsPurchaisingLocked(Item) && !skinWeCanCraft;
			Locked.SetActive(isLocked);

            BorderButton.defaultColor = skinWeCanCraft ? BorderButtonColorCrafted : BorderButtonColorRegular;

		    // Both craft widgets are turned off first so an owned or non-craftable skin does not
		    // keep them from an earlier refresh.
		    CanBeCraftedNowBadge.SetActive(false);
		    CraftParts.SetActive(false);
			if (skinWeCanCraft && !isOwned)
			{
				bool isEnoughIngrideints = Env.store.IsEnoughIngredients(Item.craftRecipe);
				CanBeCraftedNowBadge.SetActive(isEnoughIngrideints);
				CraftParts.SetActive(!isEnoughIngrideints);

				long amount = Env.play.GetAvailableIngredientsCount(Item.craftRecipe);
				int total = Env.play.GetSumIngedientsCount(Item.craftRecipe);
				// Caps the shown count at the required total. For example, 12 available parts
				// against 10 required is shown as 10 against 10.
				amount  = (long)Mathf.Min(amount, total);

				CraftPartsLabel.nonLocalizedText =
					Strings.GetStringFormat("LID_CRAFT_PARTS_COUNT", amount, total);

                // Only the parts counter gets a tinted backing. Only the returned flag is used;
                // the redirect LID and action are discarded.
                if (CraftParts.activeSelf)
                {
                    string redirectLid;
                    System.Action action;
				    bool needRedirect = StoreScreenContent.GetRedirectInfo(Item, out redirectLid, out action);

                    PartsBack.color = needRedirect ? PartsBackColorOrange : PartsBackColorGrey;
                }
			}
        }
	}
}
