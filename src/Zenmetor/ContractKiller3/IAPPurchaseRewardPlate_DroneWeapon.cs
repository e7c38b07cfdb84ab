/*
 * Reward plate for a support drone weapon. It shows the icon, stars, a name and the shown power.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class IAPPurchaseRewardPlate_DroneWeapon : IAPPurchaseRewardPlate
    {
        public LabelLocalization NameLabel;
        public LabelLocalization PowerLabel;
        public StoreItemIcon Icon;
        public ItemStarsPlate StarsPlate;

        public override void Init(StoreItemRef storeItemRef)
        {
            base.Init(storeItemRef);

            UIUtil.InitItemIconWithStoreItem(Icon, storeItemRef);

            SupportDroneWeaponRef weaponRef = storeItemRef.item as SupportDroneWeaponRef;
            // The name comes from the first drone slot whose weapon type matches this weapon. The
            // item itself does not supply it.
            SupportDroneWeaponSlotRef slotRef = Env.play.reference.GetAll<SupportDroneWeaponSlotRef>().Find(s => s.weapon_type == weaponRef.weapon_type);

            StarsPlate.SetCount(weaponRef);

            NameLabel.nonLocalizedText = Strings.GetString(slotRef.lid);
            // Power goes through GetShownPower rather than a raw field.
            PowerLabel.nonLocalizedText = UIUtil.ToShortString(Env.play.GetShownPower(weaponRef));
        }
    }
}
