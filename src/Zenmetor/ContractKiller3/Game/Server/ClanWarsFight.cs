/*
 * Serializable record of one attack: both player ids, the contested coord, start time and whether
 * it finished.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class ClanWarsFight
	{
		public string attackerPlayerId, defenderPlayerId;
		public Coord coord;
		public bool finished;
		public DateTime startTime;
	}
}
