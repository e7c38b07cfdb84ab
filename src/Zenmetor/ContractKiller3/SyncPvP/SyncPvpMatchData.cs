/*
 * Matchmaking result: region, room id, mission id, group id and player id.
 */
using ExitGames.PUN;

namespace Zenmetor.ContractKiller3.SyncPvP;

public struct SyncPvpMatchData
{
	public CloudRegionCode region;

	public string roomId;

	public string missionId;

	public string groupId;

	public int playerId;
}
