/*
 * Reward plate for countable items and armor. It shows the icon, the amount and the item's info
 * text.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class IAPPurchaseRewardPlate_Consumable : IAPPurchaseRewardPlate
    {
        public StoreItemIcon Icon;
        public LabelLocalization X;
        public LabelLocalization Count;
        public LabelLocalization Label;

        public override void Init(StoreItemRef storeItemRef)
        {
            base.Init(storeItemRef);

            UIUtil.InitItemIconWithStoreItem(Icon, storeItemRef);

            long amount = storeItemRef.Get_amount();
            Count.nonLocalizedText = amount.ToString();
            Label.nonLocalizedText = Strings.GetString(storeItemRef.Get_lid_info());

            // The "x" and the count are shown only for amounts above 1. A single item shows just
            // the icon and text.
            X.gameObject.SetActive(amount > 1);
            Count.gameObject.SetActive(amount > 1);
        }
    }
}
