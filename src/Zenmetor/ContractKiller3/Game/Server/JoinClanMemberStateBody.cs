/*
 * Body for a member joining a clan: the member's state and the coordinate assigned to them.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class JoinClanMemberStateBody 
	{
		public ClanMemberState member;
        public Coord coord;
	}
}
