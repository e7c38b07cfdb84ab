/*
 * Lazily builds and caches a hex-field walker over a height-by-width grid, filling every position
 * with an empty placeholder cell and then placing each entry of cells at its coordinate. Later
 * changes to size, orientation or cells do not affect the cached walker.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.Model
{
	public class ClanWarFieldRef : ClanLevelLockableRef, IClanItem
	{
		public int width;

		public int height;

		public int assignableCellsCount;

		public HexFieldOrientation orientation;

		public List<ClanWarFieldCellRef> cells = new List<ClanWarFieldCellRef>();

		private HexagonalFieldWalker<ClanWarFieldCellRef> _walker;

		[LocalizableField]
		public string lid { get; set; }

		public HexagonalFieldWalker<ClanWarFieldCellRef> GetWalker()
		{
			if (_walker == null)
			{
				// The list is filled row by row: with width 4, row 1, col 2 is index 6.
				List<ClanWarFieldCellRef> list = new List<ClanWarFieldCellRef>(height * width);
				for (int i = 0; i < height; i++)
				{
					for (int j = 0; j < width; j++)
					{
						ClanWarFieldCellRef item = new ClanWarFieldCellRef
						{
							row = i,
							col = j,
							type = CellType.Empty,
							fieldId = id
						};
						list.Add(item);
					}
				}
				MatrixModel<ClanWarFieldCellRef> model = new MatrixModel<ClanWarFieldCellRef>(height, width, list);
				_walker = new HexagonalFieldWalker<ClanWarFieldCellRef>(model, orientation);
				foreach (ClanWarFieldCellRef cell in cells)
				{
					// Placeholders remain only where cells has no entry.
					_walker.SetCurrentCoord(cell.ToCoord());
					_walker.currentCell = cell;
				}
			}
			return _walker;
		}
	}
}
