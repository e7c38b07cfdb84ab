/*
 * One clan level, with its number, the XP it requires and the maximum bridge count.
 */
using System;

namespace Zenmetor.ContractKiller3.Model 
{
	[Serializable]
    public class ClanLevelRef : EntityRef, ILevelRef
	{
        public int level { get; set; }
        public long xp_req;

        /// <summary>
        /// our colony bases.
        /// </summary>
        public int maxBridgesCount;
	}
}
