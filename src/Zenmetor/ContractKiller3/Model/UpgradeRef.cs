/*
 * Upgrade node that sets one parameter of an upgradable item to parameter_value at a given tier;
 * extra parameters come from convertedList. Add takes another upgrade's value for the same
 * parameter when that upgrade sits deeper, meaning it has a higher parent_levels_count.
 * GetUpgradeRequirements finds the requirements matching item id and tier, then keeps them.
 */
namespace Zenmetor.ContractKiller3.Model
{
    using StringInterning;
    using System.Collections.Generic;

    public abstract class UpgradeRef : TreeNodeRef, IEvolvePowerRef, ILevelRef, IPowerRef
    {
        public InternedString upgradable_item_id;
        public UpgradeType parameter_id;
        public double parameter_value;
        public int tier;
        public int parent_levels_count;
        public int order;
        public bool relative_percent;
        [ConvertedList(typeof(AdditionalUpgradeParameter))] public string convertedList;

        public List<AdditionalUpgradeParameter> upgradeParameters;

        protected UpgradeRequirementsRef _requirements;

        public class AdditionalUpgradeParameter
        {
            public UpgradeType a_parameter_id;
            public double a_parameter_value;
        }

        public long power { get; set; }

        public long evolvePower { get; set; }

        public int level { get; set; }

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
            // Reads the raw convertedList field, not an override.
            upgradeParameters = RefUtils.ReadAll<AdditionalUpgradeParameter>(convertedList);
        }

        /// <summary>
        /// Example: this has parameter P = 5 with count 1. An upgrade with count 3 and P = 8
        /// changes this to 8 with count 3. With count 1 or less nothing changes. With the same
        /// value 5 the count also stays 1.
        /// </summary>
        public void Add(UpgradeRef upgradeRef)
        {
            double value = parameter_value;

            if (upgradeRef.parent_levels_count > parent_levels_count)
            {
                if (upgradeRef.parameter_id == parameter_id)
                {
                    value = upgradeRef.parameter_value;
                }

                if (upgradeRef.upgradeParameters != null)
                {
                    // Extra parameters are checked after the main one, and the last match for
                    // parameter_id wins.
                    foreach (var upgradeParameter in upgradeRef.upgradeParameters)
                    {
                        if (upgradeParameter.a_parameter_id == parameter_id)
                        {
                            value = upgradeParameter.a_parameter_value;
                        }
                    }
                }
            }

            // parent_levels_count moves up only when the value actually changes.
            if (value != parameter_value)
            {
                parameter_value = value;
                parent_levels_count = upgradeRef.parent_levels_count;
            }
        }

        public virtual UpgradeRequirementsRef GetUpgradeRequirements()
        {
            if (_requirements == null)
            {
                // The match is kept after the first lookup. A null result means not found, so it
                // is searched again on the next call.
                _requirements = reference.GetAll<UpgradeRequirementsRef>()
                    .Find(r => (r.upgradable_item_id == upgradable_item_id) && (r.upgrade_tier == tier));
            }

            return _requirements;
        }
    }
}
