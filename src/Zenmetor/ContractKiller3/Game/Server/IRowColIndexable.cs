/*
 * Read-only grid lookup by row and column.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	public interface IRowColIndexable<T>
	{
		T this[int row, int col] { get; }
	}
}
