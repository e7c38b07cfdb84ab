/*
 * Passes balance reads and changes straight to the inventory stored by SetInventory, and resolves
 * which currency id each purpose uses through the reference's common values. `_inventory` starts
 * null, so SetInventory must run before GetCurrencyAmount, AddCurrency or ConsumeCurrency. Purpose
 * lookups take one of two forms. The string getters return only the resolved id. The CurrencyRef
 * getters pass that same id to Find to get the currency record.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// The player's balances, kept in the inventory of the current game state, and which currency
    /// each purpose uses. The currency of a purpose is the common value "&lt;purpose&gt;_currency";
    /// without one it is the currency the game uses by default.
    /// </summary>
    public class CurrencyRules
    {
        /// <summary>
        /// Source of both the common values and the currency records. It is set once in the
        /// constructor and never replaced.
        /// </summary>
        private readonly IReference _reference;
        /// <summary>
        /// Replaced, not merged, on each SetInventory call, so every later balance call acts on the
        /// most recent inventory only.
        /// </summary>
        private InventoryData _inventory;

        public CurrencyRules(IReference reference)
        {
            _reference = reference;
        }

        public void SetInventory(InventoryData inventory)
        {
            _inventory = inventory;
        }

        public long GetCurrencyAmount(string currency)
        {
            // Adds no checks of its own: the currency id and the result are whatever InventoryData
            // takes and returns.
            return _inventory.GetCurrencyAmount(currency);
        }

        public long AddCurrency(string currency, long amount)
        {
            return _inventory.AddCurrency(currency, amount);
        }

        public long ConsumeCurrency(string currency, long amount)
        {
            return _inventory.ConsumeCurrency(currency, amount);
        }

        /// <summary>
        /// The purpose and the default id are the same here. For example, GetSCCurrency reads the
        /// common value "sc_currency", falls back to "sc", and finds the record with that id.
        /// </summary>
        public CurrencyRef GetSCCurrency() { return GetCurrency("sc", "sc"); }
        public CurrencyRef GetHCCurrency() { return GetCurrency("hc", "hc"); }
        public CurrencyRef GetTCCurrency() { return GetCurrency("tc", "tc"); }
        public CurrencyRef GetFCCurrency() { return GetCurrency("fc", "fc"); }
        public CurrencyRef GetTimeCurrency() { return GetCurrency("time", "time"); }
        public CurrencyRef GetItemCurrency() { return GetCurrency("item", "item"); }
        public CurrencyRef GetRobotokensCurrency() { return GetCurrency("robotokens", "robotokens"); }
        public CurrencyRef GetNanocrystals() { return GetCurrency("nanocrystals", "nanocrystals"); }
        public CurrencyRef GetNanomaterials() { return GetCurrency("nanomaterials", "nanomaterials"); }

        /// <summary>
        /// These getters stop at the id. For example, GetVaultCurrency reads "vault_currency" and
        /// yields "tc" when no such common value exists.
        /// </summary>
        public string GetVaultCurrency() { return GetCurrencyId("vault", "tc"); }
        public string GetTimeConversionCurrency() { return GetCurrencyId("time_conversion", "hc"); }
        public string GetDefaultConversionCurrency() { return GetCurrencyId("default_conversion", "hc"); }
        public string GetChangeNicknameCurrency() { return GetCurrencyId("change_nickname", "hc"); }
        public string GetCreateClanCurrency() { return GetCurrencyId("create_clan", "hc"); }
        public string GetClanPushCurrency() { return GetCurrencyId("clan_push", "hc"); }
        public string GetClanContributionResetCurrency() { return GetCurrencyId("clan_contribution_reset", "hc"); }
        public string GetDroneFuseCurrency() { return GetCurrencyId("drone_fuse", "sc"); }
        public string GetEndlessModeResetCurrency() { return GetCurrencyId("endless_mode_reset", "hc"); }
        public string GetEndlessModeTicketCurrency() { return GetCurrencyId("endless_mode_ticket", "tc"); }
        public string GetInvasionEventCurrency() { return GetCurrencyId("invasion_event", "tc"); }
        public string GetVIPEventCurrency() { return GetCurrencyId("vip_event", "hc"); }
        public string GetFreeMysteryBoxCurrency() { return GetCurrencyId("free_mystery_box", "hc"); }
        /// <summary>
        /// Unlike its neighbours, the iap purpose resolves to a full record, defaulting to "hc".
        /// </summary>
        public CurrencyRef GetIAPCurrency() { return GetCurrency("iap", "hc"); }
        public string GetADsCurrency() { return GetCurrencyId("ads", "hc"); }
        public string GetRateMeCurrency() { return GetCurrencyId("rate_me", "hc"); }
        public string GetPushNotificationCurrency() { return GetCurrencyId("push_notification", "hc"); }
        public string GetSubscribersCurrency() { return GetCurrencyId("subscribers", "hc"); }

        private string GetCurrencyId(string purpose, string defaultId)
        {
            // The key is the purpose with "_currency" appended, so "drone_fuse" becomes
            // "drone_fuse_currency" with default "sc". Get() unwraps the returned value into a
            // plain string.
            return _reference.GetCommonValue((InternedString) (purpose + "_currency"), defaultId).Get();
        }

        private CurrencyRef GetCurrency(string purpose, string defaultId)
        {
            // The lookup key is the resolved id, not the purpose. A common value therefore changes
            // which record is found, without any change here.
            return _reference.Find<CurrencyRef>((InternedString) GetCurrencyId(purpose, defaultId));
        }
    }
}
