/*
 * PvP opponent stats that add sniper, assault and tech defence power, clan and personal
 * contribution levels, and enemy base data to OpponentStats.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class OpponentStatsPVP : OpponentStats
	{
		public long sniperPower;
		public long assaultPower;
		public int techDefencePower;
        public int clan_lvl;
        public int personal_contrib_lvl;
		public OpponentBasePVP baseData;	// For enemy bases

		public OpponentStatsPVP()
		{
		}
	}
}
