/*
 * A grid cell addressed by its row and column.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	public interface ICell
	{
		int row { get; }

		int col { get; }
	}
}
