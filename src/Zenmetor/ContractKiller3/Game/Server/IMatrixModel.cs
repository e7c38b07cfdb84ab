using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A field of cells kept row by row, reached by coord or by row and column.
	/// </summary>
	public interface IMatrixModel<TCell> : IFieldSize, ICoordIndexable<TCell>, IRowColIndexable<TCell>
	{
		List<TCell> matrix { get; }
	}
}
