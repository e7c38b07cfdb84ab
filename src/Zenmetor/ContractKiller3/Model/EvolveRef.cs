/*
 * Holds one evolution step's copy count and its two prices, each price paired with a currency
 * string; each getter passes its field's value to GetOverrideOrDefault under a key spelled like
 * the field, so callers read through the getters rather than the fields.
 */
namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// One evolution step of a trap: how many copies it takes and what it costs.
    /// </summary>
    public class EvolveRef : EntityRef
    {
        public int itemsCount;
        public string mainPriceCurrency;
        public long mainPrice;
        public string secondaryPriceCurrency;
        public long secondaryPrice;

        /// <summary>
        /// The keys are string literals, so renaming a field does not change the key its getter
        /// passes.
        /// </summary>
        public int Get_itemsCount() { return GetOverrideOrDefault("itemsCount", itemsCount); }
        public string GetMainPriceCurrency() { return GetOverrideOrDefault("mainPriceCurrency", mainPriceCurrency); }
        public string GetSecondaryPriceCurrency() { return GetOverrideOrDefault("secondaryPriceCurrency", secondaryPriceCurrency); }
        public long GetMainPrice() { return GetOverrideOrDefault("mainPrice", mainPrice); }
        public long GetSecondaryPrice() { return GetOverrideOrDefault("secondaryPrice", secondaryPrice); }
    }
}
