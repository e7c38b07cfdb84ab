/*
 * Weapon numbers passed to SyncInitData: clip size, damage, reload time and bolt time.
 */
namespace Zenmetor.ContractKiller3.SyncPvP;

public struct WeaponParameters
{
	public int clipSize;

	public float damage;

	public float reloadTime;

	public float boltTime;
}
