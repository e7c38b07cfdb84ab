/*
 * Converts a game state, with access to reference data, and returns the resulting state.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	internal interface IGameVersionConverter
	{
		GameState Convert(GameState gameState, IReference reference);
	}
}
