/*
 * Names of server-side player attributes, from registration state to PvP data.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	public enum Attribute
	{
		Registered,
		ActiveLeaderboards,
		Base,
		Inventory,
		Notifications,
		Score,
		PlayerData,
		pvpRating,
		pvpEvent
	}
}
