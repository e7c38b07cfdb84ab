/*
 * Bodies for PvP events: a finished event with the player's and the clan's leaderboard rank, and a
 * lost duel naming the event.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class PVPEventFinishedBody
	{
		public string leaderboard;
		public long leaderboardRank;
		public long clanLeaderboardRank;
	}
	
	[Serializable]
	public class PVPEventLostDuelBody
	{
		public string eventName;
	}
}
