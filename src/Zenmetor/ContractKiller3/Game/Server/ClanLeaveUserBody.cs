/*
 * Body naming a user who left a clan and when the leave happened.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class ClanLeaveUserBody
	{
        public string userId;
		public DateTime clanLeaveClan;
	}
}
