/*
 * Serializable base data with a tier, a localization id, two icon paths and the steal portions for
 * supply and vault, all as settable properties.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
	[Serializable]
	public class BaseInfoRef : EntityRef, ITierRef
	{
        public float tier { get; set; }
        [LocalizableField]
	    public string lid { get; set; }
        public string iconPath { get; set; }
        public string upgradeIconPath { get; set; }
        public float steal_from_supply { get; set; }
        public float steal_from_vault { get; set; }
    }
}
