/*
 * Objective results with mixed explicit values. Forfeit is 8, so PlayerDied through
 * WrongObjectDestroyed take 9 to 14, and the sync results take 15 to 18.
 */
namespace Zenmetor.ContractKiller3
{
	public enum ObjectiveResult
	{
		None,
		BossKilled,
		AllEnemiesKilled,
		LastNodeReached,
		AllBombsPlanted,
		AllObjectsDestroyed,
		ObjectsDestroyedWithTotalPrice,
		CheatWin,
		KilledSyncOpponent = 15,
		SyncOpponentDisconnected = 17,
		Forfeit = 8,
		PlayerDied,
		TimerExpired,
		WrongTargetKilled,
		WrongWayKilled,
		BombExploded,
		WrongObjectDestroyed,
		KilledBySyncOpponent = 16,
		SyncDisconnected = 18
	}
}
