/*
 * The animated reward plate, with a reference to its currency icon component.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CurrencyRewardPlateAnimated : RewardPlateAnimated
    {
        public CurrencyIcon currencyIcon;

        private void Awake()
        {
        }
    }
}
