/*
 * Holds one weighted drop entry of a drop group and links it to a store entry. Refresh looks the
 * store entry up from the possibly overridden store_item_id. The Get_* accessors return each field
 * with any reference override applied, so callers should read through them rather than the raw
 * fields.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// One possible drop of a drop group: the store entry it gives and its weight within its
    /// sub-group.
    /// </summary>
    public class DropRef : EntityRef, IOverridableRef
    {
        public string dropGroup;
        public string dropSubGroup;
        public InternedString store_item_id;
        public float weight;
        public int priority;
        /// <summary>
        /// Starts true, so a drop counts as enabled unless the data or an override turns it off.
        /// </summary>
        public bool enabled = true;

        public StoreItemRef storeItem;

        public void Refresh()
        {
            storeItem = reference.Find<StoreItemRef>(GetOverrideOrDefault("store_item_id", store_item_id));
        }

        public string Get_dropSubGroup() { return GetOverrideOrDefault("dropSubGroup", dropSubGroup); }
        public string Get_dropGroup() { return GetOverrideOrDefault("dropGroup", dropGroup); }
        public bool Get_enabled() { return GetOverrideOrDefault("enabled", enabled); }
        public float Get_weight() { return GetOverrideOrDefault("weight", weight); }
        public int Get_priority() { return GetOverrideOrDefault("priority", priority); }
    }
}
