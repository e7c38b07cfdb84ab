/*
 * Reads the current aim point with GetAim and redirects it with AimTo.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP;

public interface IAiming
{
	Vector3 GetAim();

	void AimTo(Vector3 aim);
}
