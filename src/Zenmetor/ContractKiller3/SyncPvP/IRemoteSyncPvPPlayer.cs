/*
 * Drives the remote opponent's avatar: aim, teleport, fire with or without reload, death and
 * health.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP;

public interface IRemoteSyncPvPPlayer
{
	void AimTo(Vector3 target);

	void TeleportTo(Vector3 position, Quaternion rotation);

	void Fire();

	void FireAndReload();

	void Die();

	void SetHealth(float amount);
}
