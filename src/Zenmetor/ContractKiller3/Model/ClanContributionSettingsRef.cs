/*
 * Clan contribution settings whose currency ratios arrive as text in convertedList and are parsed
 * into currencyRatio when the reference is cached.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class ClanContributionSettingsRef : EntityRef 
    {
        public double droneWeaponXPRate;
        public int roundedBaseTier;
        public long dailyCXPLimit; //! Всегда целое число, в отличи от CxP

        public List<CurrencyConversionRatio> currencyRatio;

        [ConvertedList(typeof(CurrencyConversionRatio))]
        public string convertedList;


        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            currencyRatio = RefUtils.ReadAll<CurrencyConversionRatio>(convertedList);
            // The text is dropped once parsed, so a second call passes null to ReadAll.
            convertedList = null;
        }
    }
}
