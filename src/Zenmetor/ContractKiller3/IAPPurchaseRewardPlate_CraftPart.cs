/*
 * Reward plate for a craft part. It shows the part's icon and its part-category text.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class IAPPurchaseRewardPlate_CraftPart : IAPPurchaseRewardPlate
    {
        public LabelLocalization CategoryLabel;
        public StoreItemIcon Icon;

        public override void Init(StoreItemRef storeItemRef)
        {
            base.Init(storeItemRef);

            // The icon's category marker is hidden because CategoryLabel already shows the
            // category.
            Icon.HideCategoryOnIcon(true);

            UIUtil.InitItemIconWithStoreItem(Icon, storeItemRef);

            CraftPartRef itemRef = storeItemRef.item as CraftPartRef;
            CategoryLabel.nonLocalizedText = Strings.GetString(itemRef.lid_part_category);
        }
    }
}
