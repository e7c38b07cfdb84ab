/*
 * Reward plate for currency. It shows the icon, the amount and the item's name text.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class IAPPurchaseRewardPlate_Currency : IAPPurchaseRewardPlate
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
            Label.nonLocalizedText = Strings.GetString(storeItemRef.Get_lid());

            // As on the consumable plate, the "x" and the count appear only for amounts above 1.
            X.gameObject.SetActive(amount > 1);
            Count.gameObject.SetActive(amount > 1);
        }
    }
}
