/*
 * Fills one drop-list cell from a store item: icon, stars, localized name, an info line, an
 * optional power badge, icon scale and icon overflow. Create and CreatePVP load different prefabs,
 * and whether the Power object is assigned changes where weapon power appears.
 */
using System.Text;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DropItemPlate : UIElement {

		public StoreItemIcon Icon;
		public LabelLocalization NameLabel;
		public LabelLocalization InfoLabel;
		public ItemStarsPlate Stars;
		public UIWidgetOverflow WidjetOverflow;
		public UIWidgetOverflow CraftPartWidjetOverflow;
		
		public LabelLocalization PowerLabel;
		public GameObject Power;
		
		public override bool IsCached()
		{
			return false;
		}
		
		public static DropItemPlate Create()
		{
			return Create<DropItemPlate>("GUI/Common/Prefabs/DropItemPlate");
		}
		
		public static DropItemPlate CreatePVP()
		{
			return Create<DropItemPlate>("GUI/Common/Prefabs/PVPDropItemPlate");
		}
		
		public void Init(Model.StoreItemRef item, bool showCount)
		{
			UIUtil.InitItemIconWithStoreItem(Icon, item);
			
			Stars.SetCount(item);
			NameLabel.nonLocalizedText = Localization.Strings.GetString(item.Get_lid());
			
			
			// Checks run in order: weapon parts first, then weapons and drone weapons, then the
			// optional count. Anything else gets an empty info line.
			if (item.item is Zenmetor.ContractKiller3.Model.CraftPartRef && ((Zenmetor.ContractKiller3.Model.CraftPartRef)item.item).IsWeaponPart())
			{
				InfoLabel.nonLocalizedText = Localization.Strings.GetString("LID_WEAPON_PART");
			}
			else
			if (item.item is Zenmetor.ContractKiller3.Model.PlayerWeaponRef || item.item is Model.SupportDroneWeaponRef)
			{
				// When a Power badge exists, power is shown there, so the info line is cleared;
				// without it, power goes inline in the info text.
				if(Power != null)
				{
					InfoLabel.nonLocalizedText = string.Empty;
				}
				else
				{
					InfoLabel.nonLocalizedText = Localization.Strings.GetStringFormat("LID_POWER_DIGIT", UIUtil.ToShortString(Env.play.GetShownPower(item.item)));			
				}
				
			} else
			if (showCount)
			{
				// For example, an amount of 5 shows "X 5".
				InfoLabel.nonLocalizedText = "X " + item.Get_amount().ToString();
			}
			else {
				InfoLabel.nonLocalizedText = string.Empty;
			}
			
			if(Power != null)
			{
				if (item.item is Zenmetor.ContractKiller3.Model.PlayerWeaponRef || item.item is Model.SupportDroneWeaponRef)
				{
					Power.SetActive(true);
					PowerLabel.nonLocalizedText = UIUtil.ToShortString(Env.play.GetShownPower(item.item));
				}
				else
				{
					Power.SetActive(false);
					PowerLabel.nonLocalizedText = string.Empty;
				}
			}

			// Icons of items with a related weapon are shrunk to 0.8; all others stay at full
			// size.
			float scale = Env.play.GetRelatedWeapon(item) != null? 0.8f: 1f;
			Icon.transform.SetLocalScale(scale, scale, scale);

			if (Icon.transform.childCount>0)
			{
				// Craft parts use the craft-part overflow when it is assigned and fall back to the
				// general one otherwise. A null overflow is skipped, and nothing runs if the icon
				// has no child.
				if (item.item is Zenmetor.ContractKiller3.Model.CraftPartRef && CraftPartWidjetOverflow != null)
				{
					CraftPartWidjetOverflow.FindWidget(Icon.transform.GetChild(0).gameObject);
					CraftPartWidjetOverflow.Overflow();
				}
				else if (WidjetOverflow != null)
				{
					WidjetOverflow.FindWidget(Icon.transform.GetChild(0).gameObject);
					WidjetOverflow.Overflow();
				}
			}
		}
	}
}
