/*
 * Read-only clip size and damage of a weapon.
 */
namespace Zenmetor.ContractKiller3.SyncPvP;

public interface ISyncPvpPlayerWeaponReactions
{
	int clipSize { get; }

	float damage { get; }
}
