/*
 * Connection flags for the local side and the opponent, each with a change event that passes the
 * state object, plus the opponent's weapon id.
 */
using System;

namespace Zenmetor.ContractKiller3.SyncPvP;

public interface IMatchState
{
	event Action<IMatchState> connectedChanged;

	event Action<IMatchState> opponentConnectedChanged;

	bool connected { get; }

	bool opponentConnected { get; }

	string opponentWeaponId { get; }
}
