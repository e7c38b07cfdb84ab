/*
 * Upgrade counts for an item at one tier, parsed from comma-separated text into UpgradeCounts
 * during caching. Empty or null text leaves the list empty.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    using StringInterning;
    using System.Collections.Generic;

    public abstract class UpgradeRequirementsRef : EntityRef
    {
        public InternedString upgradable_item_id;
        public string upgrade_counts;
        public int upgrade_tier;

        private List<int> _upgradeCounts = new List<int>();

        public List<int> UpgradeCounts
        {
            get { return _upgradeCounts; }
        }

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);

            if (!string.IsNullOrEmpty(upgrade_counts))
            {
                SplitCounts(reference);
            }
        }

        protected void SplitCounts(IReference reference)
        {
            string[] counts = upgrade_counts.Split(',');

            foreach (string count in counts)
            {
                // "3,5,8" gives [3,5,8]. Surrounding spaces are allowed, but an empty part as in
                // "1,,2", or a non-number, throws. Counts are appended, so caching twice doubles
                // the list.
                _upgradeCounts.Add(int.Parse(count));
            }
        }
    }
}
