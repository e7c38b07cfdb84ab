/*
 * Weapon that takes a double timestamp for firing and ammo queries; Fire returns a bool.
 */
namespace Zenmetor.ContractKiller3.SyncPvP;

public interface ISyncPvpPlayerWeapon : ISyncPvpPlayerWeaponReactions
{
	bool Fire(double time);

	int GetAmmo(double time);
}
