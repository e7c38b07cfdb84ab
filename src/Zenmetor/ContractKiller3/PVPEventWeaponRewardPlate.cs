/*
 * A PVP event reward plate for a weapon. It fills the inherited place range and event state, then
 * shows the weapon's name, type, power, icon and star count.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class PVPEventWeaponRewardPlate :PVPEventPlaceRewardPlate
    {
        public LabelLocalization NameLabel;
        public LabelLocalization TypeLabel;
        public LabelLocalization PowerLabel;
        public StoreItemIcon Icon;
        public ItemStarsPlate StarsPlate;

        public void Init(PlayerWeaponRef weapon, StoreItemRef storeItem, long placeFrom, long placeTo, State eventState, UIScrollView scrollView)
        {
            Init(placeFrom, placeTo, eventState, scrollView);
            NameLabel.nonLocalizedText = Strings.GetString(weapon.lid);
            TypeLabel.nonLocalizedText = Strings.GetString(Env.play.GetWeaponTypeLid(weapon.Get_type()));
            // Power is shown in UIUtil's short number form.
            PowerLabel.nonLocalizedText = UIUtil.ToShortString(weapon.power);
            UIUtil.InitItemIconWithStoreItem(Icon, storeItem);
            StarsPlate.SetCount(weapon);
        }
    }
}
