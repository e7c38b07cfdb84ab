/*
 * An offer entry that adds the energy event type it applies to.
 */
using System;

namespace Zenmetor.ContractKiller3.Model 
{
    [Serializable]
    public class CVAEnergyRewardRef : CVAOfferRef
    {
        public CVAEnergyEventType energyEventType;
    }
}
