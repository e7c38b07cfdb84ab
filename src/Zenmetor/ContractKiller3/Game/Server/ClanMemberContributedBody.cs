/*
 * Body carrying the clan XP change from one member's contribution.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class ClanMemberContributedBody
	{
		public long deltaCXP;
	}
}
