/*
 * Store item for a weighted box: each entry pairs a store item id with a weight. When is_free is
 * set, caching links the first free-spin ref that names this box. Refresh resolves the category,
 * reads the entries from Get_convertedList, and gathers the item behind each entry's store item
 * into storeItemsItems.
 */
using System.Linq;
using Zenmetor.Localization;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    using System;
    using System.Collections.Generic;

    public class MysteryBoxRef : StoreItemRef, IAlwaysAddableRef
    {
        public CategoryRef category;
        public HashSet<EntityRef> storeItemsItems;

        /// <summary>
        /// Stays null for boxes that are not free, and also when no free-spin ref names this box.
        /// </summary>
        private MysteryBoxFreeSpinRef _freeSpin;

        public List<MysteryBoxItem> items = new List<MysteryBoxItem>();
        public bool is_free;
        public string FreeSpinCountableId;

        [ConvertedList(typeof(MysteryBoxItem))] public string convertedList;

        public class MysteryBoxItem
        {
            public InternedString storeItemId;
            public float weight;
        }

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            // _freeSpin is reassigned on every call, so clearing is_free and caching again drops
            // the link.
            if (is_free)
            {
                _freeSpin = iReference.GetAll<MysteryBoxFreeSpinRef>().Find(fsRef => fsRef.mystery_box_id.Contains(id));
            }
            else
            {
                _freeSpin = null;
            }
        }

        public override void Refresh()
        {
            base.Refresh();

            category = reference.Get<CategoryRef>(Get_category_id());

            // items is replaced on each Refresh, not appended to.
            items = RefUtils.ReadAll<MysteryBoxItem>(Get_convertedList());

            // Rebuilt on every Refresh. As a set, it holds an item only once even if several
            // entries lead to it.
            storeItemsItems = new HashSet<EntityRef>();

            for (int i = 0; i < items.Count; i++)
            {
                // Each storeItemId must resolve to a StoreItemRef, because its item is read
                // directly.
                storeItemsItems.Add(reference.Get<StoreItemRef>(items[i].storeItemId).item);
            }
        }

        public MysteryBoxFreeSpinRef GetFreeSpinCountableRef()
        {
            return _freeSpin;
        }

        public string Get_convertedList()
        {
            return GetOverrideOrDefault<string>("convertedList", convertedList);
        }
    }
}
