/*
 * Match lifecycle calls for loading, level loaded and gameplay start, player sync at a location
 * index, a readiness wait and forfeit.
 */
using Zenmetor.AOps;

namespace Zenmetor.ContractKiller3.SyncPvP;

public interface ISyncPvpSession : IMatchState
{
	void LoadingStarted();

	void HandleLevelLoaded();

	void GameplayStarted();

	void SyncPlayer(ILocalSyncPvPPlayer player, int locationIndex);

	IOperation WaitForAllReady();

	void HandleForfeit();
}
