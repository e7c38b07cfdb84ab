/*
 * Turns any ICell into a Coord, returning the stored coord of a ClanWarsCellData and building one
 * from row and col otherwise.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model.ClanWars
{
	public static class CellUtils
	{
		public static Game.Server.Coord ToCoord(this Game.Server.ICell cell)
		{
			Game.Server.ClanWarsCellData d = cell as Game.Server.ClanWarsCellData;
			return d == null ? new Game.Server.Coord(cell.row, cell.col) : d.coord;
		}
	}
}
