/*
 * Describes a real-money product and links it to its reward row. CacheReference runs the base
 * caching first and then resolves reward_id to an IAPRewardRef. The Get_* accessors return fields
 * with reference overrides applied. Fields without an accessor, such as is_durable, platforms and
 * visible_categories, can only be read raw.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A real-money product of the platform store: its product id, the store entry it grants, its
    /// default price and how the bank shows it. An empty platforms list means every platform.
    /// </summary>
    public class IAPRef : EntityRef
    {
        public string product_id;
        public InternedString store_item_id;
        public float default_price;
        public bool is_durable;
        public bool hidden_if_donator;
        public float sale_ratio;
        public int bonus_percent;
        public List<string> visible_categories;
        public List<PlatformType> platforms;
        public string reward_id;
        [LocalizableField] public string most_popular_text_lid;

        /// <summary>
        /// Set by CacheReference; it is null before that and for rows with no reward_id.
        /// </summary>
        public IAPRewardRef rewardRef;

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            // The empty check comes first, so a row without reward_id gets a null rewardRef and no
            // lookup of an empty id is made.
            rewardRef = string.IsNullOrEmpty(reward_id) ? null : iReference.Find<IAPRewardRef>((InternedString) reward_id);
        }

        public string Get_product_id() { return GetOverrideOrDefault("product_id", product_id); }
        public InternedString Get_store_item_id() { return GetOverrideOrDefault("store_item_id", store_item_id); }
        public float Get_default_price() { return GetOverrideOrDefault("default_price", default_price); }
        public bool Get_hidden_if_donator() { return GetOverrideOrDefault("hidden_if_donator", hidden_if_donator); }
        public float Get_sale_ratio() { return GetOverrideOrDefault("sale_ratio", sale_ratio); }
        public int Get_bonus_percent() { return GetOverrideOrDefault("bonus_percent", bonus_percent); }
        public string Get_most_popular_text_lid() { return GetOverrideOrDefault("most_popular_text_lid", most_popular_text_lid); }
    }
}
