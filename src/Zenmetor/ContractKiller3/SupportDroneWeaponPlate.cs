/*
 * Fills a plate for one support drone weapon slot and shows exactly one of three blocks. The
 * locked block shows the drone level that unlocks the slot. The weapon block shows the equipped
 * weapon's icon, stars and power and enables the upgrade action. The empty block appears when
 * nothing is equipped. Init must run before OnStore or OnUpgrade, which read the stored slot and
 * action.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class SupportDroneWeaponPlate : UIElement
	{
		public LabelLocalization SlotName;
		public StoreItemIcon Icon;
		public ItemStarsPlate StarsPlate;
		public GameObject WeaponBlock;
		public GameObject EmptyBlock;
		public GameObject LockedBlock;
		public LabelLocalization LockedDroneLevel;
		public LabelLocalization PowerLabel;
		public Color PowerColor;
		public Color UpgradedPowerColor;
		public UISprite SlotNameBackground;
		public Color SlotNameEquippedFrontColor;
		public Color SlotNameEquippedBackColor;
		
		private Action _onUpgrade;
		private SupportDroneWeaponSlotRef _slotRef;

		public static SupportDroneWeaponPlate Create()
		{
			return Create<SupportDroneWeaponPlate>("GUI/Menu/Prefabs/SupportDroneWeaponPlate");
		}

		public override bool IsCached()
		{
			return false;
		}

		public void Init(SupportDroneWeaponSlotRef slotRef)
		{
			_slotRef = slotRef;

			SlotName.nonLocalizedText = Strings.GetString(slotRef.lid);

			// All blocks are hidden first, and one of the branches below enables a single block.
			WeaponBlock.SetActive(false);
			EmptyBlock.SetActive(false);
			LockedBlock.SetActive(false);

			// Cleared so a plate re-initialised as locked or empty does not keep the upgrade
			// action of an earlier weapon.
			_onUpgrade = null;

			if (!Env.play.rules.IsDroneWeaponSlotAvailable(slotRef.weapon_type))
			{
				LockedBlock.SetActive(true);

				var droneData = Env.play.rules.gameState.Inventory.GetSupportDrone();
			
				// Finds the lowest level of the current drone whose weapon_slots reaches this slot
				// number. For example, with weapon_slots 1, 1, 2, 2 at levels 1 to 4 and
				// slot_number 2, this yields level 3.
				var requiredLevel = Env.play.reference.GetAll<SupportDroneLevelRef>()
					.Where(d => d.item_id == droneData.Id && d.weapon_slots >= slotRef.slot_number)
					.OrderBy(d => d.level)
					.FirstOrDefault();
			
				LockedDroneLevel.nonLocalizedText = Strings.GetStringFormat("LID_LOCK_LEVEL", requiredLevel.level);
			}
			else
			{
				var weapon = Env.play.rules.GetEquippedSupportDroneWeaponByType(slotRef.weapon_type);
				if (weapon != null)
				{
					var weaponInventoryData = Env.play.rules.GetEquippedSupportDroneWeaponDataByType(slotRef.weapon_type);
					int weaponInventoryIndex = weaponInventoryData.Inventory_index;
					
					WeaponBlock.SetActive(true);

					UIUtil.InitItemIconWithStoreItem(Icon, Env.play.GetStoreItemFor(weapon));
					StarsPlate.SetCount(weapon);

					PowerLabel.nonLocalizedText = UIUtil.ToShortString(Env.play.GetShownPower(weapon, weaponInventoryIndex));
					// The colour marks whether the weapon at this inventory index has been
					// upgraded.
					PowerLabel.label.color = !Env.play.IsWeaponUpgraded(weapon.id, weaponInventoryIndex) ? PowerColor : UpgradedPowerColor;
					
					SlotNameBackground.color = SlotNameEquippedBackColor;
					SlotName.label.color = SlotNameEquippedFrontColor;
					
					// The closure captures the weapon and inventory index as they were at Init, so
					// the screen opens for that exact item.
					_onUpgrade = delegate
					{
						ScreensManager.Instance.SwitchTo<SupportDroneWeaponScreen>(s => s.Init(weapon, weaponInventoryIndex));
					};
				}
				else
				{
					EmptyBlock.SetActive(true);
				}
			}
		}

		public SupportDroneWeaponSlotRef WeaponSlotRef
		{
			get
			{
				return _slotRef;
			}
		}

		public void OnUpgrade()
		{
			LangUtils.InvokeEvent(_onUpgrade);
		}

		public void OnStore()
		{
			// Builds the store category from a fixed prefix plus the slot's weapon type.
			string categoryId = "drone_weapons_" + _slotRef.weapon_type;
			ScreensManager.Instance.SwitchTo<StoreScreen>(s => StoreScreen.SetupAsSupportDroneWeapons(categoryId, _slotRef));
		}

		/// <summary>
		/// Ascending comparer on shown power, suitable for List.Sort over store items.
		/// </summary>
		public int CompareWeaponsByWower(StoreItemRef item1, StoreItemRef item2)
		{
			return Env.play.GetShownPower(item1.item, item1.inventoryIndex).CompareTo(Env.play.GetShownPower(item2.item, item2.inventoryIndex));
		}
	}
}
