/*
 * Item pack sold as a subscription. Caching turns subscription_benefits names into benefit refs.
 * Refresh finds the IAP ref whose store item id equals this id, and IsActive reports whether one
 * was found. OrderAccending gives a sort key measured in days.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class SubscriptionRef : ItemPackRef
    {
        public const string DAILY = "daily";
        public const string MONTHLY = "monthly";

        public List<string> subscription_benefits;
        public string subsType;
        public int periodsCount;
        public int group;
        public int group_index;

        [LocalizableField] public string lid_period;

        [LocalizableField] public string lid_period_short;

        public List<SubscriptionBenefitRef> benefits;
        public IAPRef iap_ref;

        public override void Refresh()
        {
            base.Refresh();
            // Cleared first, so a pack no longer matched by any IAP ref becomes inactive after
            // Refresh.
            iap_ref = null;

            var dictIAPRefs = reference.GetRefDict<IAPRef>();
            foreach (var pair in dictIAPRefs)
            {
                var iapRef = (IAPRef) pair.Value;
                // Stops at the first match in dictionary enumeration order.
                if (iapRef.Get_store_item_id() == id)
                {
                    iap_ref = iapRef;
                    break;
                }
            }
        }

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            // With no names listed, benefits is not built and keeps its previous value, which
            // starts as null.
            if (subscription_benefits == null) return;

            benefits = new List<SubscriptionBenefitRef>(subscription_benefits.Count);

            var dictSubscriptionBenefits = iReference.GetRefDict<SubscriptionBenefitRef>();
            foreach (var benefit in subscription_benefits)
            {
                EntityRef benefitEntityRef = null;
                // Unknown benefit names are skipped, so benefits can be shorter than
                // subscription_benefits.
                if (dictSubscriptionBenefits.TryGetValue(benefit, out benefitEntityRef))
                {
                    benefits.Add((SubscriptionBenefitRef) benefitEntityRef);
                }
            }
        }

        /// <summary>
        /// Daily counts one day per period; any other type counts thirty. So 3 daily periods give
        /// 3, and 2 monthly periods give 60.
        /// </summary>
        public static int OrderAccending(SubscriptionRef sr)
        {
            return sr.periodsCount * (sr.subsType == SubscriptionRef.DAILY ? 1 : 30);
        }

        public bool IsActive()
        {
            return !(iap_ref == null);
        }
    }
}
