/*
 * Reads one value per tier from the values_per_tier text into a float list when cached, then
 * returns the value for a tier. Values are parsed with the invariant culture, so a dot is always
 * the decimal mark.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3.Model
{
    using UnityEngine;

    public class BaseInitialParameterRef : EntityRef
    {
        public string values_per_tier;
        public UpgradeType parameter_id;

        private List<float> _valuesPerTierList = new List<float>();

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);

            var strValuesPerLevel = RefUtils.HumanListToArray(values_per_tier);

            _valuesPerTierList = strValuesPerLevel.Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToList<float>();
        }

        public float GetValueForTier(int tier)
        {
            if (_valuesPerTierList.Count <= 0)
            {
                return 0f;
            }
            // Tiers are 1-based and out-of-range tiers are clamped. With three values, tier 1
            // gives index 0, tier 0 also gives index 0, and tier 7 gives index 2. An empty list
            // returns 0 above.
            tier = Mathf.Clamp(tier - 1, 0, _valuesPerTierList.Count - 1);
            return _valuesPerTierList[tier];
        }
    }
}
