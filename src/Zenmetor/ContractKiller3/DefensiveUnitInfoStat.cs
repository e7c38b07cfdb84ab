/*
 * A stat row with a localized name label and a value label, which shows either a single value or a
 * current and upgraded pair.
 */
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3 
{
    public class DefensiveUnitInfoStat : MonoBehaviour 
    {
        public LabelLocalization Stat;
        public LabelLocalization Digits;

        public const int HALF_HEIGHT = 70;

        public void Init(string nameId)
        {
            Stat.nonLocalizedText = Strings.GetString(nameId);
        }

        public void SetValue(string currentValue)
        {
            Digits.nonLocalizedText = currentValue;
        }

        /// <summary>
        /// For 10 and 12 the value reads 10 -&gt; 12.
        /// </summary>
        public void SetValueRange(string currentValue, string upgradedValue)
        {
            Digits.nonLocalizedText = string.Format("{0} -> {1}", currentValue, upgradedValue);
        }
    }
}
