/*
 * Perks granted by a subscription: a bank text id, icon, video reward bonus percent, max energy
 * bonus, mode flags, and store item names of extra skins.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class SubscriptionBenefitRef : EntityRef
    {
        [LocalizableField] public string lid_bank;

        public string icon;
        public int videoRewardBonusPercent;
        public int maxEnergyBonus;
        public bool instantUpgrades;

        public List<string> extraSkinsStoreItems;
        public bool endlessMode;
        public bool endlesFFW;

        public override void CacheReference(IReference iReference)
        {
            // Each listed name is looked up in the store item dictionary, and the found item's
            // item_id in the player body skin dictionary. A name missing from either dictionary is
            // skipped with continue. Nothing found is stored on this ref.
            if (extraSkinsStoreItems != null && extraSkinsStoreItems.Count > 0)
            {
                var storeItemsDict = iReference.GetRefDict<StoreItemRef>();
                var playerSkinsDict = iReference.GetRefDict<PlayerBodySkinRef>();

                foreach (var storeItemName in extraSkinsStoreItems)
                {
                    EntityRef storeItem;
                    if (!storeItemsDict.TryGetValue(storeItemName, out storeItem))
                    {
                        continue;
                    }
                    StoreItemRef skinStoreItem = (StoreItemRef)storeItem;

                    EntityRef playerSkin;
                    if (!playerSkinsDict.TryGetValue(skinStoreItem.item_id, out playerSkin))
                    {
                        continue;
                    }
                }
            }
        }
    }
}
