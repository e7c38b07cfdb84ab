/*
 * Leaderboard window: start and end times, the leaderboard name and its leaderboardTelbeToName
 * value.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class LeaderboardInfo
	{
		public DateTime start;
		public DateTime end;
		public string leaderboard;
		public string leaderboardTelbeToName;
	}
}
