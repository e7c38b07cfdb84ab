namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// An amount of one currency, as listed in converted lists ("currencyId-sc,amount-100").
    /// </summary>
    public class CurrencyAmount
    {
        public string currencyId;
        public long amount;
    }
}
