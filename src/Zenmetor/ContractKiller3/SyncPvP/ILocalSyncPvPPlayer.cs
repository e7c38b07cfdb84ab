/*
 * Local PvP player state: aim point, health with a setter, and a fired event carrying a Vector3.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP;

public interface ILocalSyncPvPPlayer
{
	event Action<Vector3> fired;

	Vector3 aimPoint { get; }

	float health { get; }

	void SetHealth(float health);
}
