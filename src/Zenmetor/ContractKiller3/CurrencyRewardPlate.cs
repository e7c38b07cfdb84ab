/*
 * A reward plate that also holds a reference to the currency icon component shown on it.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class CurrencyRewardPlate : RewardPlate
    {
        public CurrencyIcon currencyIcon;

        private void Awake()
        {
        }
    }
}
