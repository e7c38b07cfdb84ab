/*
 * Matchmaking steps: FindMatch takes a user id and per-region pings and yields SyncPvpMatchData,
 * StartMatch yields a string, and CancelMatch aborts.
 */
using System.Collections.Generic;
using ExitGames.PUN;
using Zenmetor.AOps;

namespace Zenmetor.ContractKiller3.SyncPvP;

public interface IMatchmakingFlow
{
	IFunc<SyncPvpMatchData> FindMatch(string userId, Dictionary<CloudRegionCode, int> regionsPing);

	IFunc<string> StartMatch(string missionId, long activeBoostsCount);

	void CancelMatch();
}
