using System;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Required health for a base of this tier.
	/// </summary>
	[Serializable]
	public class BaseRequirementRef : EntityRef, ITierRef
	{
        public float tier { get; set; }

	    /// <summary>
	    /// It's a HP after upgrade of Base that was HP = 0
	    /// </summary>
        public int requirementHP { get; set; }
	}
}
