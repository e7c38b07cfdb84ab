/*
 * Describes one store entry and resolves the rows it points to. Refresh runs the base refresh and
 * then looks up the granted item, the category and the craft recipe from their override-aware ids.
 * Each of these links is left null when its id is empty. GetRequiredClanLevel reads the resolved
 * item, so it gives 0 until Refresh has run. Nearly every field has a getter that returns a
 * reference override when there is one and the raw field otherwise, and the price and lock methods
 * work the same way. Reading a raw field directly therefore misses any override.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// One entry of the store: the item it grants (item_id), how many (amount), its prices in up to
    /// two currencies, its locks and how it is shown. Getters named Get_* apply reference overrides.
    /// </summary>
    public class StoreItemRef : SegmentatedEntityRef, ILocRef, IStoreItemPriceInfoProvider
    {
        public InternedString item_id;
        /// <summary>
        /// Starts at one, so an entry grants a single unit unless amount is set.
        /// </summary>
        public long amount = 1;

        public string mainPriceCurrency;
        public long mainPrice;
        public long newMainPrice;
        public string secondaryPriceCurrency;
        public long secondaryPrice;
        public long newSecondaryPrice;

        public string iap_id;
        public int level_lock;
        public int required_level;
        public int secondary_price_clan_level_lock;

        public string category_id;
        public string recipe_id;
        public string locked_by_chapter;
        public float timer;
        public float sale_percent;
        public int order;
        public int priority;
        public int sale_order;
        public bool hidden;
        public bool coming_soon;
        public bool disable_auto_sorting;
        public bool redirect_enabled;
        public bool redirect_to_campaign;
        public StoreItemVisibilityType visibility;

        public string pack_id;
        public string icon_pack_id;
        public string icon_small_path;
        public string icon_large_path;
        public string badge_color;
        public string badge_text_color;
        public string category_badge_color;
        public string category_badge_text_color;

        [LocalizableField] public string lid { get; set; }
        [LocalizableField] public string lid_info;
        [LocalizableField] public string lid_amounts;
        [LocalizableField] public string lid_badge_text;
        [LocalizableField] public string lid_box_badge_text;
        [LocalizableField] public string lid_store_badge_text;
        [LocalizableField] public string lid_category_badge_text;
        [LocalizableField] public string lid_craft_badge_text;

        /// <summary>
        /// Index of the inventory copy this entry stands for (support-drone weapons); -1 for ordinary
        /// store entries, which stand for no copy.
        /// </summary>
        public int inventoryIndex = -1;

        /// <summary>
        /// Kept as a plain EntityRef because the granted item can be a row of any type;
        /// GetRequiredClanLevel casts it when needed.
        /// </summary>
        public EntityRef item;
        public CategoryRef category;
        public CraftRecipeRef craftRecipe;

        /// <summary>
        /// The override key is "visibility", the field's name, not the property's name.
        /// </summary>
        public StoreItemVisibilityType visibilityType
        {
            get { return GetOverrideOrDefault("visibility", visibility); }
        }

        /// <summary>
        /// Resolves the granted item, the category and the craft recipe from their (possibly
        /// overridden) ids.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            // Each id is read through its getter, so an override can point the entry at another
            // item, category or recipe. An empty id clears the link instead of keeping an old one.
            item = InternedString.IsNullOrEmpty(Get_item_id()) ? null : reference.Find<EntityRef>(Get_item_id());
            // Category and recipe ids are plain strings, cast to InternedString only after the
            // empty check.
            category = string.IsNullOrEmpty(Get_category_id()) ? null : reference.Find<CategoryRef>((InternedString) Get_category_id());
            craftRecipe = string.IsNullOrEmpty(Get_recipe_id()) ? null : reference.Find<CraftRecipeRef>((InternedString) Get_recipe_id());
        }

        public InternedString Get_item_id() { return GetOverrideOrDefault("item_id", item_id); }
        public long Get_amount() { return GetOverrideOrDefault("amount", amount); }
        public string Get_iap_id() { return GetOverrideOrDefault("iap_id", iap_id); }
        public string Get_category_id() { return GetOverrideOrDefault("category_id", category_id); }
        public string Get_recipe_id() { return GetOverrideOrDefault("recipe_id", recipe_id); }
        public string Get_locked_by_chapter() { return GetOverrideOrDefault("locked_by_chapter", locked_by_chapter); }
        public float Get_timer() { return GetOverrideOrDefault("timer", timer); }
        public int Get_order() { return GetOverrideOrDefault("order", order); }
        public float Get_sale_percent() { return GetOverrideOrDefault("sale_percent", sale_percent); }
        public string Get_badge_color() { return GetOverrideOrDefault("badge_color", badge_color); }
        public string Get_badge_text_color() { return GetOverrideOrDefault("badge_text_color", badge_text_color); }
        public int Get_sale_order() { return GetOverrideOrDefault("sale_order", sale_order); }
        public int Get_priority() { return GetOverrideOrDefault("priority", priority); }
        public bool Get_hidden() { return GetOverrideOrDefault("hidden", hidden); }
        public bool Get_coming_soon() { return GetOverrideOrDefault("coming_soon", coming_soon); }
        public bool Get_redirect_enabled() { return GetOverrideOrDefault("redirect_enabled", redirect_enabled); }
        public bool Get_redirect_to_campaign() { return GetOverrideOrDefault("redirect_to_campaign", redirect_to_campaign); }
        public string Get_icon_pack_id() { return GetOverrideOrDefault("icon_pack_id", icon_pack_id); }
        public string Get_icon_small_path() { return GetOverrideOrDefault("icon_small_path", icon_small_path); }
        public string Get_icon_large_path() { return GetOverrideOrDefault("icon_large_path", icon_large_path); }
        public string Get_category_badge_color() { return GetOverrideOrDefault("category_badge_color", category_badge_color); }
        public string Get_category_badge_text_color() { return GetOverrideOrDefault("category_badge_text_color", category_badge_text_color); }
        public string Get_lid() { return GetOverrideOrDefault("lid", lid); }
        public string Get_lid_info() { return GetOverrideOrDefault("lid_info", lid_info); }
        public string Get_lid_amounts() { return GetOverrideOrDefault("lid_amounts", lid_amounts); }
        public string Get_lid_badge_text() { return GetOverrideOrDefault("lid_badge_text", lid_badge_text); }
        public string Get_lid_box_badge_text() { return GetOverrideOrDefault("lid_box_badge_text", lid_box_badge_text); }
        public string Get_lid_store_badge_text() { return GetOverrideOrDefault("lid_store_badge_text", lid_store_badge_text); }
        public string Get_lid_category_badge_text() { return GetOverrideOrDefault("lid_category_badge_text", lid_category_badge_text); }
        public string Get_lid_craft_badge_text() { return GetOverrideOrDefault("lid_craft_badge_text", lid_craft_badge_text); }

        /// <summary>
        /// The price getters read overrides in the same way: an override of mainPrice to 50 makes
        /// GetMainPrice return 50 while the field keeps its loaded value.
        /// </summary>
        public string GetMainPriceCurrency() { return GetOverrideOrDefault("mainPriceCurrency", mainPriceCurrency); }
        public string GetSecondaryPriceCurrency() { return GetOverrideOrDefault("secondaryPriceCurrency", secondaryPriceCurrency); }
        public long GetMainPrice() { return GetOverrideOrDefault("mainPrice", mainPrice); }
        public long GetSecondaryPrice() { return GetOverrideOrDefault("secondaryPrice", secondaryPrice); }
        public long GetNewMainPrice() { return GetOverrideOrDefault("newMainPrice", newMainPrice); }
        public long GetNewSecondaryPrice() { return GetOverrideOrDefault("newSecondaryPrice", newSecondaryPrice); }
        /// <summary>
        /// Delegates to Get_iap_id, so both names honour the iap_id override.
        /// </summary>
        public string GetIAPId() { return Get_iap_id(); }
        public int GetLevelLock() { return GetOverrideOrDefault("level_lock", level_lock); }
        public int GetRequiredLevel() { return GetOverrideOrDefault("required_level", required_level); }
        public int GetSecondaryPriceClanLevelLock() { return GetOverrideOrDefault("secondary_price_clan_level_lock", secondary_price_clan_level_lock); }

        /// <summary>
        /// Clan level the granted item asks for; 0 unless the item is locked by clan level.
        /// </summary>
        public int GetRequiredClanLevel()
        {
            // Gives 0 when there is no item or the item is not clan-level lockable; otherwise it
            // reads the item's raw required_clan_level.
            var lockable = item as ClanLevelLockableRef;
            return lockable == null ? 0 : lockable.required_clan_level;
        }
    }
}
