/*
 * Store plate for a craftable item that shows a can-craft-now badge when all recipe ingredients
 * are on hand. Otherwise it shows the parts block with a gathered/needed count capped at the
 * needed total.
 */
using System;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CraftableItemPlate : StoreItemPlate
	{
		public GameObject CanBeCraftedNowBadge;
		public LabelLocalization CraftPartsLabel;
		public GameObject CraftParts;
		public UISprite PartsBack;
		public Color PartsBackColorGrey = UIUtil.ColorRGBA255(92, 98, 96, 255);
		public Color PartsBackColorOrange = UIUtil.ColorRGBA255(111, 89, 00, 255);
		
		public static CraftableItemPlate Create()
		{
			return UIElement.Create<CraftableItemPlate>("GUI/Menu/Prefabs/Store/CraftableItemPlate");
		}

		protected override void UpdateContent()
		{
			base.UpdateContent();

			bool isEnoughIngredients = Env.store.IsEnoughIngredients(Item.craftRecipe);
			CanBeCraftedNowBadge.SetActive(isEnoughIngredients);
			CraftParts.SetActive(!isEnoughIngredients);

			long amount = Env.play.GetAvailableIngredientsCount(Item.craftRecipe);
			int needed = Env.play.GetSumIngedientsCount(Item.craftRecipe);
			// For example, 12 gathered against 10 needed is shown as 10 of 10.
			amount = (long)Mathf.Min(amount, needed);

			CraftPartsLabel.nonLocalizedText = Strings.GetStringFormat("LID_CRAFT_PARTS_COUNT", amount, needed);

			// The parts background is recolored only while the parts block is shown: orange when
			// the store screen reports a redirect source for the parts, grey otherwise.
			if (CraftParts.activeSelf)
			{
				string craftSource;
				Action craftTutorial;
				bool hasCraftSource = StoreScreenContent.GetRedirectInfo(Item, out craftSource, out craftTutorial);
				PartsBack.color = hasCraftSource ? PartsBackColorOrange : PartsBackColorGrey;
			}
		}
	}
}
