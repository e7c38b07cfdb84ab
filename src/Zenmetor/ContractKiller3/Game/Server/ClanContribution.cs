/*
 * Contribution data exchanged with the server: a drone weapon entry given by id, count and
 * inventory slot, and a result holding clan XP plus a ResultType code.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class ClanContributionDroneWeaponData
	{
        public string id;
        public long count;
        public int inventoryIndex;
	}


	[Serializable]
	public class ContributionResult
	{
		public ResultType resultType;
		public long clanXp;
		
		public enum ResultType
		{
			/// <summary>
			/// NoClan is pinned to 0, so an unset ResultType reads as NoClan, and the later members
			/// follow in declaration order.
			/// </summary>
			NoClan = 0,
			MaximumLevelReached,
			ExceedsDailyLimit,
			InsufficientResources,
			ZeroCXP,
			Ok,
			UnknownServerError,
            DroneWeaponIsEquipped,
		}
	}
}
