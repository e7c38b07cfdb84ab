using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Coefficients of the price formula of one tier, and the inflation ratio of each currency.
    /// </summary>
    public class TierCoefficientsRef : EntityRef
    {
        public float tier_for_formula;
        public float coeffA;
        public float coeffB;
        [ConvertedList(typeof(CurrencyConversionRatio))] public string convertedList;

        public List<CurrencyConversionRatio> inflationCoefficients;

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            inflationCoefficients = RefUtils.ReadAll<CurrencyConversionRatio>(convertedList);
        }

        /// <summary>
        /// The coefficients of the played reference by ascending tier_for_formula.
        /// </summary>
        public static List<TierCoefficientsRef> GetAllSorted()
        {
            var all = new List<TierCoefficientsRef>(Env.play.reference.GetAll<TierCoefficientsRef>());
            all.Sort((a, b) => a.tier_for_formula.CompareTo(b.tier_for_formula));
            return all;
        }

        public float Get_coeffA() { return GetOverrideOrDefault("coeffA", coeffA); }
        public float Get_coeffB() { return GetOverrideOrDefault("coeffB", coeffB); }
    }
}
