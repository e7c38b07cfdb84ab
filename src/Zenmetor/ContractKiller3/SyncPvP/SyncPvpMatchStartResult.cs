/*
 * Ids handed back when a match starts: mission, group and weapon.
 */
namespace Zenmetor.ContractKiller3.SyncPvP;

public struct SyncPvpMatchStartResult
{
	public string missionId;

	public string groupId;

	public string weaponId;
}
