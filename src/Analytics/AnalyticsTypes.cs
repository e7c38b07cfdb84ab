/*
 * Shared analytics types: field-only payloads describing economy and in-app purchase events, enums
 * for transaction kinds, ad partners and sink reasons, and the IAnalyticSender contract for
 * sending them. A sender exposes LoadFromConfigs taking a DCPGetEnvironment result, Init, and
 * enabled and inited flags alongside its revenue and event calls. None of the structs carry
 * behavior.
 */
using System.Collections.Generic;

namespace Analytics
{
    public enum AD_Partners
    {
        NONE = 0,
        ADCOLONY = 1,
        FLURRYADS = 2,
    }

    /// <summary>
    /// A struct, so each copy is independent and setting a field on a copy leaves the caller's
    /// value unchanged.
    /// </summary>
    public struct EconomyContext
    {
        public Zenmetor.ContractKiller3.Model.StoreItemRef storeItemRef;
        public Zenmetor.ContractKiller3.Model.EntityRef purchasedItemRef;
        public Zenmetor.ContractKiller3.Model.EntityRef mainItemRef;
        public Zenmetor.ContractKiller3.Game.Server.EventSource currencySource;
        public string sourceName;
        public string itemId;
        public long itemAmount;
        public string itemCategoryId;
        public Zenmetor.ContractKiller3.Model.CurrencyRef currencyType;
        public long currencyAmount;
    }

    public enum EconomyTransaction
    {
        ReceiveItem = 0,
        ReceiveCurrency = 1,
        SpendCurrency = 2,
        SpendItem = 3,
        UseItem = 4,
    }

    public struct IAPContext
    {
        public Zenmetor.ContractKiller3.Model.IAPRef iap;
        public IAPContext.Origin origin;
        public string transactionId;
        public int failCode;
        public bool failed;

        public enum Origin
        {
            GAME = 0,
            STORE = 1,
        }
    }

    public interface IAnalyticSender
    {
        bool enabled { get; }

        bool inited { get; }

        void LoadFromConfigs(Services.DCPGetEnvironment.Result result);

        string GetIds();

        string GetDeviceId();

        void Init();

        void SetTelbeToUserId(string userId);

        void TrackRevenue(int level, int priceInUSCents, string productId, string missionId, string missionType, string tier, int HCBalance, int SCBalance, int secondsInGame, Dictionary<string, string> userData);

        /// <summary>
        /// The two LogEvent overloads differ only by the trailing string dictionary; value and
        /// level are nullable ints, so either can be passed as null.
        /// </summary>
        void LogEvent(string st1, string st2, string st3, string name, int? value, int? level);

        void LogEvent(string st1, string st2, string st3, string name, int? value, int? level, Dictionary<string, string> data);
    }

    public enum SINK_REASON
    {
        DEFENSE_FAILURE = 0,
        PVP_OPPONENT = 1,
        SC_CONVERSION = 2,
        TC_CONVERSION = 3,
    }
}
