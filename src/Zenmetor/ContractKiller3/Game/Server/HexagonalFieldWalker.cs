using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Walks a field of hexagons laid out in columns, odd columns shifted half a cell down
	/// (OddLower) or up (otherwise), as HexagonUtils draws them. The six neighbours of a cell are
	/// numbered clockwise from the one above: 0 up, 1 upper right, 2 lower right, 3 down, 4 lower
	/// left, 5 upper left, so (i + 3) % 6 is the opposite side.
	/// </summary>
	public class HexagonalFieldWalker<T> where T : class, ICell, new()
	{
		public const int NEIGHBOURS_COUNT = 6;

		private readonly IMatrixModel<T> _matrix;
		private Coord _currentCoord = new Coord(0, 0);

		public HexFieldOrientation orientation { get; private set; }

		public HexagonalFieldWalker(IMatrixModel<T> matrix, HexFieldOrientation orientation)
		{
			_matrix = matrix;
			this.orientation = orientation;
		}

		public IMatrixModel<T> GetMatrix()
		{
			return _matrix;
		}

		public void SetCurrentCoord(Coord coord)
		{
			_currentCoord = coord;
		}

		public T currentCell
		{
			get { return _matrix[_currentCoord]; }
			set { _matrix[_currentCoord] = value; }
		}

		/// <summary>
		/// The six neighbour coords of the current cell in clockwise order, null where the
		/// neighbour lies outside the field.
		/// </summary>
		public List<Coord> neighbourCoords
		{
			get
			{
				var result = new List<Coord>(NEIGHBOURS_COUNT);
				for (int i = 0; i < NEIGHBOURS_COUNT; i++)
				{
					result.Add(GetNeighbourCoord(i));
				}
				return result;
			}
		}

		/// <summary>
		/// The neighbour of the current cell on side index (0..5), or null outside the field.
		/// </summary>
		public Coord GetNeighbourCoord(int index)
		{
			int row = _currentCoord.row;
			int col = _currentCoord.col;
			bool oddColumn = col % 2 != 0;
			// In a column shifted down, the side neighbours sit on this row and the next;
			// otherwise on the row above and this one.
			bool shiftedDown = oddColumn == (orientation == HexFieldOrientation.OddLower);
			int upperSideRow = shiftedDown ? row : row - 1;

			Coord coord;
			switch (index)
			{
				case 0: coord = new Coord(row - 1, col); break;
				case 1: coord = new Coord(upperSideRow, col + 1); break;
				case 2: coord = new Coord(upperSideRow + 1, col + 1); break;
				case 3: coord = new Coord(row + 1, col); break;
				case 4: coord = new Coord(upperSideRow + 1, col - 1); break;
				case 5: coord = new Coord(upperSideRow, col - 1); break;
				default: throw new ArgumentOutOfRangeException("index");
			}
			return _matrix.IsValid(coord) ? coord : null;
		}

		/// <summary>
		/// Neighbour cells of the current cell that pass filter. With removeFiltered false the
		/// list keeps all six sides, with null for a side outside the field or failing filter.
		/// </summary>
		public List<T> GetFilteredNeighbours(Func<T, bool> filter, bool removeFiltered = true)
		{
			var result = new List<T>(NEIGHBOURS_COUNT);
			foreach (var coord in neighbourCoords)
			{
				T cell = coord == null ? null : _matrix[coord];
				if (cell != null && filter(cell))
				{
					result.Add(cell);
				}
				else if (!removeFiltered)
				{
					result.Add(null);
				}
			}
			return result;
		}

		/// <summary>
		/// Calls action on every cell, row by row, until it returns true.
		/// </summary>
		public void GoThroughAll(Func<T, bool> action)
		{
			foreach (var cell in _matrix.matrix)
			{
				if (action(cell))
				{
					return;
				}
			}
		}

		/// <summary>
		/// From start, visits each neighbour that passes filter and calls action on it, then goes
		/// on from that neighbour while action returns true. The filter must reject cells already
		/// visited, or the walk does not end.
		/// </summary>
		public void TraverseNeighboursRecursive(Coord start, Func<T, bool> filter, Func<T, bool> action)
		{
			SetCurrentCoord(start);
			foreach (var neighbour in GetFilteredNeighbours(filter))
			{
				if (!filter(neighbour))
				{
					continue;
				}
				if (action(neighbour))
				{
					TraverseNeighboursRecursive(new Coord(neighbour.row, neighbour.col), filter, action);
				}
			}
		}
	}
}
