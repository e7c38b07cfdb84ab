/*
 * Exposes the clip size and damage of a host player's weapon.
 */
namespace Zenmetor.ContractKiller3.SyncPvP;

public interface IHostSyncPvPPlayerReaction
{
	ISyncPvpPlayerWeaponReactions weapon { get; }
}
