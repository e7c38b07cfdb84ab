using System;
using Holoville.HOTween.Plugins;

namespace Zenmetor.ContractKiller3.Model 
{
    /// <summary>
    /// Offer whose reward is energy, given for energyEventType.
    /// </summary>
    [Serializable]
    public class CVAEnergyRewardRef : CVAOfferRef
    {
        public CVAEnergyEventType energyEventType;
    }
}
