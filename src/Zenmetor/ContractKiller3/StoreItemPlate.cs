/*
 * Abstract base for store item plates that fills the shared power, level, stars and icon widgets
 * from a StoreItemRef. Init runs the base Init and then starts the icon. Refresh runs
 * UpdateContent before the base refresh. Subclasses change the result through the virtual
 * UpdateContent, GetItemLevel, GetItemPower and IconInit.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public abstract class StoreItemPlate : BaseItemPlate
	{
		public GameObject Power;
		public LabelLocalization PowerLabelLocalization;
		public UILabel PowerLabel;

		public GameObject Level;
		public LabelLocalization LevelLabelLocalization;
		public UILabel LevelLabel;

		public Color PowerColor;
		public Color UpgradedPowerColor;

		public StoreItemIcon Icon;
		public ItemStarsPlate StarsPlate;

		/// <summary>
		/// Always false, so plates of this type never report themselves as cached.
		/// </summary>
		public override bool IsCached()
		{
			return false;
		}

		public virtual void IconInit()
		{
			UIUtil.InitItemIconWithStoreItem(Icon, Item);
		}
		
		override public void  Init (StoreItemRef itemRef, int level)
		{
			base.Init(itemRef, level);
			IconInit();
			
		}

		override public void Refresh()
		{
			UpdateContent();
			base.Refresh();
		}

		protected virtual void UpdateContent()
		{
			string id = (string)Item.item.id;
			// Looked up by id only to set the stars count at the end.
			var item = Env.play.reference.Get<EntityRef>(id);

			long pwr = GetItemPower();
			int lvl = GetItemLevel();

			// The power widget is hidden when power is zero or negative.
			Power.SetActive(pwr>0);
			if(pwr>0)
			{
				// Uses the upgraded colour when the weapon at this inventory index has been
				// upgraded.
				PowerLabel.color = Env.play.IsWeaponUpgraded(id, Item.inventoryIndex) ? UpgradedPowerColor : PowerColor;
				PowerLabelLocalization.nonLocalizedText = UIUtil.ToShortString(pwr);
			}

			// The Level widget is optional on the prefab; if it is null, level display is skipped.
			if (Level != null)
			{
				Level.SetActive(lvl > 0);
				if (lvl > 0)
				{
					// Level 1 uses the normal power colour, and level 2 or higher uses the
					// upgraded colour.
					LevelLabel.color = lvl <= 1 ? PowerColor : UpgradedPowerColor;
					LevelLabelLocalization.nonLocalizedText = UIUtil.ToShortString(lvl);
				}
			}

			StarsPlate.SetCount(item);
		}

		protected virtual int GetItemLevel()
		{
			int lvl = 0;

			// Only support drone weapons get a level here. Every other item returns 0, which hides
			// the Level widget.
			if(Item.item is SupportDroneWeaponRef)
			{
				lvl = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(Item.item, Item.inventoryIndex).level;
			}

			return lvl;
		}

		protected virtual long GetItemPower()
		{
			long pwr = 0;

			if (Item.item is SupportDroneWeaponRef)
			{
				pwr = Env.play.GetShownPower(Item.item as SupportDroneWeaponRef, Item.inventoryIndex);
			}
			else
			{
				pwr = Env.play.GetShownPower(Item.item);
			}

			return pwr;
		}

		override public void Clear()
		{
			base.Clear();

			// Destroys only the loaded icon object, not the StoreItemIcon component.
			if (Icon != null && Icon.Icon != null)
			{
				Destroy(Icon.Icon);
			}
		}
	}
}
