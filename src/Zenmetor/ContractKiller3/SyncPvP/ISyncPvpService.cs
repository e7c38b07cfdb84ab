/*
 * Top-level PvP entry: StartMatch reports progress updates and yields mission, group and weapon
 * ids, and FinishMatch ends the match.
 */
using Zenmetor.AOps;

namespace Zenmetor.ContractKiller3.SyncPvP;

public interface ISyncPvpService
{
	ISyncPvpSession session { get; }

	IFunc<SyncPvpMatchStartProgress, SyncPvpMatchStartResult> StartMatch(string skinId, long activeBoostsCount);

	void FinishMatch();
}
