/*
 * Serializable unit-set data holding power, evolve power, a localized name id and a localized
 * description id, with no logic of its own.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
	[Serializable]
	public class BaseUnitSetRef : EntityRef, IEvolvePowerRef, ILocRef, IPowerRef, IUpgradableRef 
	{
		[LocalizableField]
	    public string lid_description;

        #region IPowerRef

        public long power{ get; set; }
	    public long evolvePower { get; set; }
	    [LocalizableField]
	    public string lid { get; set; }

	    #endregion
    }
}
