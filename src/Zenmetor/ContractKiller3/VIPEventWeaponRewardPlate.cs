/*
 * A VIP event reward plate for a weapon that also marks exclusive rewards and opens a details
 * dialog when tapped. Init fills the shared fields and stores the item and the exclusive flag for
 * OnDetailsTapped. It also switches the layout to position 1 for exclusive rewards and to 0
 * otherwise, and shows the amount, name and stars.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(UIPositionsSwitcher))]
    public class VIPEventWeaponRewardPlate : VIPEventRewardPlate
    {
        public StoreItemIcon Icon;
        public GameObject ExclusiveBadge;
        public BaseWeaponPlate IconSelector;
        public LabelLocalization NameLabel;
        public ItemStarsPlate StarsPlate;
        public UIDragScrollView DragScrollView;
        public LabelLocalization AdditionalLabel;
        StoreItemRef _storeItem;
        bool _exclusive;

        public void Init(PlayerWeaponRef weapon, StoreItemRef storeItem, bool exclusive, bool obtained, string badgeLid, long hc, UIScrollView scrollView)
        {
            Init(obtained, badgeLid, hc, scrollView);
            _storeItem = storeItem;
            _exclusive = exclusive;
            GetComponent<UIPositionsSwitcher>().SetPositionNumber(exclusive ? 1 : 0);
            DragScrollView.scrollView = scrollView;
            UIUtil.InitItemIconWithStoreItem(Icon, _storeItem);
            IconSelector.Init(weapon.Get_type());
            ExclusiveBadge.SetActive(exclusive);
            var count = storeItem.Get_amount();
            // Amounts of one or less show no label. An amount of 3 shows "X 3".
            AdditionalLabel.nonLocalizedText = (count <= 1) ? string.Empty : ("X " + count);
            NameLabel.nonLocalizedText = Strings.GetString(weapon.lid);
            StarsPlate.SetCount(weapon);
        }

        public void OnDetailsTapped()
        {
            // Uses the item and exclusive flag stored by the last Init.
            VIPEventWeaponDetailsDialog.Create(_storeItem, _exclusive);
        }
    }
}
