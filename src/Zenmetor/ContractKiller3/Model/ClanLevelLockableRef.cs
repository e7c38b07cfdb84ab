/*
 * Abstract base for data that requires a minimum clan level.
 */
using System;

namespace Zenmetor.ContractKiller3.Model 
{
	[Serializable]
	public abstract class ClanLevelLockableRef : EntityRef
	{
        public int required_clan_level { get; set; }
	}
}
