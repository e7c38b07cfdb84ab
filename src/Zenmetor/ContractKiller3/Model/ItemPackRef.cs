/*
 * Extends a store entry with the list of store entries the pack grants. Refresh first refreshes
 * the base entry, then rebuilds storeItems from the possibly overridden store_items list.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A store entry that grants several store entries at once (store_items, in order).
    /// </summary>
    public class ItemPackRef : StoreItemRef, IAlwaysAddableRef
    {
        public List<InternedString> store_items;

        public List<StoreItemRef> storeItems = new List<StoreItemRef>(0);

        public override void Refresh()
        {
            base.Refresh();

            var ids = GetOverrideOrDefault("store_items", store_items);
            // A fresh list is built on every Refresh, so entries from an earlier override never
            // remain; a null id list leaves it empty.
            storeItems = new List<StoreItemRef>(ids == null ? 0 : ids.Count);
            if (ids == null) return;

            for (int i = 0; i < ids.Count; i++)
            {
                // Resolves one id at a time, keeping the pack's order.
                storeItems.Add(reference.Get<StoreItemRef>(ids[i]));
            }
        }
    }
}
