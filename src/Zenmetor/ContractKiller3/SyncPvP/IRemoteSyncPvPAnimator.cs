/*
 * Animation cues for the remote player: a shot followed by reload or bolt, a wound, and aiming.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP;

public interface IRemoteSyncPvPAnimator
{
	void ShotAndReload();

	void ShotAndBolt();

	void Wound();

	void AimTo(Vector3 target);
}
