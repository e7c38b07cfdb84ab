/*
 * Host-side PvP player combining health and weapon reactions; it raises fired and opponentFired,
 * takes Fire requests with a timestamp, and processes incoming shots.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP;

public interface IHostSyncPvPPlayer : IHostSyncPvPPlayerHealthReaction, IHostSyncPvPPlayerReaction
{
	event SyncPvpPlayerFiredAction fired;

	event System.Action opponentFired;

	void Fire(Vector3 position, Vector3 aimPoint, double time);

	void ProcessShot(Vector3 position, Vector3 direction, ISyncPvpPlayerWeaponReactions weapon);
}
