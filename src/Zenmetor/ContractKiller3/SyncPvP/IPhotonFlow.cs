/*
 * Network steps that each return an IOperation: Connect to a CloudRegionCode region, JoinRoom with
 * a match time, WaitForOpponent, and SyncInitData with weapon, skin and player data. PingRegions
 * yields an int per region, and the flow is also the match state and session and is IDisposable.
 */
using System;
using System.Collections.Generic;
using ExitGames.PUN;
using Zenmetor.AOps;

namespace Zenmetor.ContractKiller3.SyncPvP;

public interface IPhotonFlow : IDisposable, IMatchState, ISyncPvpSession
{
	IOperation Connect(CloudRegionCode region, string userId);

	IOperation JoinRoom(string name, float matchTime);

	IOperation WaitForOpponent();

	IOperation SyncInitData(WeaponParameters weaponParameters, string groupId, string skinId, string weaponId, int playerId);

	IFunc<Dictionary<CloudRegionCode, int>> PingRegions(string userId);
}
