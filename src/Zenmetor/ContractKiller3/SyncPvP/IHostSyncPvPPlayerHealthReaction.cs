/*
 * Health value plus a change event and a death event that carries a bool flag.
 */
using System;

namespace Zenmetor.ContractKiller3.SyncPvP;

public interface IHostSyncPvPPlayerHealthReaction
{
	event Action healthChanged;

	event Action<bool> died;

	float health { get; }
}
