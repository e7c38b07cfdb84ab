/*
 * Reward plate for a player weapon. It shows the icon, stars, name and power.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class IAPPurchaseRewardPlate_PlayerWeapon : IAPPurchaseRewardPlate
    {
        public LabelLocalization NameLabel;
        public LabelLocalization PowerLabel;
        public StoreItemIcon Icon;
        public ItemStarsPlate StarsPlate;

        public override void Init(StoreItemRef storeItemRef)
        {
            base.Init(storeItemRef);

            WeaponRef weapon = storeItemRef.item as WeaponRef;

            UIUtil.InitItemIconWithStoreItem(Icon, storeItemRef);

            StarsPlate.SetCount(weapon);

            NameLabel.nonLocalizedText = Strings.GetString(storeItemRef.Get_lid());
            // Unlike the drone plate, this shows the weapon's raw power value.
            PowerLabel.nonLocalizedText = UIUtil.ToShortString(weapon.power);
        }
    }
}
