namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A currency the player holds (sc, hc, tc...): its name, the texts shown when there is not
    /// enough of it, and how it is reported to analytics.
    /// </summary>
    public class CurrencyRef : EntityRef, ILocRef, IAlwaysAddableRef
    {
        [LocalizableField] public string lid { get; set; }
        [LocalizableField] public string notEnoughMsgTitle;
        [LocalizableField] public string notEnoughMsgBody;
        public string analyticsSourceKey;
        public string analyticsBalanceKey;
        public bool trackInAnalytics;
        public double money_coeff;

        public double Get_money_coeff()
        {
            return GetOverrideOrDefault("money_coeff", money_coeff);
        }
    }
}
