/*
 * For each clan-war map coordinate, tells whether a bridge exists and which bridge index is
 * active.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public interface IBridgesProvider
	{
		bool DoesCellHasBridge(Coord coord);

		int GetActiveBridgeIndex(Coord coord);
	}
}
