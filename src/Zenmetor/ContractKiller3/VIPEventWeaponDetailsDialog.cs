/*
 * Modal showing one VIP-event weapon. Create loads the prefab, and Init fills the icon from the
 * store item. The name, power, plate type and stars come from the weapon that the store item maps
 * to, and an exclusive marker is toggled.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class VIPEventWeaponDetailsDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventWeaponDetailsDialog";

		public StoreItemIcon Icon;

		public LabelLocalization Name;

		public LabelLocalization Power;

		public ItemStarsPlate StarsPlate;

		public GameObject Exclusive;

		public BaseWeaponPlate WeaponPlate;

		public static VIPEventWeaponDetailsDialog Create(StoreItemRef storeItem, bool exclusive)
		{
			VIPEventWeaponDetailsDialog vipEventWeaponDetailsDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventWeaponDetailsDialog;
			vipEventWeaponDetailsDialog.Init(storeItem, exclusive);
			return vipEventWeaponDetailsDialog;
		}

		private void Init(StoreItemRef storeItem, bool exclusive)
		{
			UIUtil.InitItemIconWithStoreItem(Icon, storeItem, null);
			// Every field after the icon comes from the related weapon, not from the store item
			// itself.
			PlayerWeaponRef relatedWeapon = Env.play.GetRelatedWeapon(storeItem);
			Name.nonLocalizedText = Zenmetor.Localization.Strings.GetString(relatedWeapon.lid);
			Power.nonLocalizedText = UIUtil.ToShortString(relatedWeapon.power);
			WeaponPlate.Init(relatedWeapon.Get_type());
			StarsPlate.SetCount(relatedWeapon);
			Exclusive.SetActive(exclusive);
			// The base Init runs last, after all fields are filled.
			Init();
		}
	}
}
