namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Ratio applied to amounts of one currency, as listed in converted lists.
    /// </summary>
    public class CurrencyConversionRatio
    {
        public string currencyId;
        public double ratio;
    }
}
