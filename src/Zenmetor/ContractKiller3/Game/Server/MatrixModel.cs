/*
 * Stores a grid of cells in one flat list in row-major order, reached by Coord or by row and
 * column; the index is row * width + col, so in a 5-wide grid (2,3) maps to 13.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[System.Serializable]
	public class MatrixModel<TCell> : IFieldSize, IMatrixModel<TCell>, ICoordIndexable<TCell>, IRowColIndexable<TCell> where TCell : ICell
	{
		[SerializeField]
		protected List<TCell> _matrix;
		[SerializeField]
		protected int _width;
		[SerializeField]
		protected int _height;

		public MatrixModel() {}
		
		/// <summary>
		/// Rejects non-positive sizes, then keeps the given list itself, so later changes to it
		/// show in the grid.
		/// </summary>
		public MatrixModel(int rows, int cols, List<TCell> cells)
		{
			if (rows <= 0 || cols <= 0)
			{
				throw new System.InvalidOperationException("Rows and Cols should be > 0");
			}

			_width = cols;
			_height = rows;
			
			_matrix = cells;
		}

		public int width
		{
			get { return _width; }
		}

		public int height
		{
			get { return _height; }
		}

		public TCell this[Coord coord]
		{
			get { return this[coord.row, coord.col]; }
			set { this[coord.row, coord.col] = value; }
		}

		/// <summary>
		/// No bounds check here; call IsValid first, since an out-of-range column lands on another
		/// row, e.g. (0,5) in a 5-wide grid reads (1,0).
		/// </summary>
		public TCell this[int row, int col]
		{
			get { return _matrix[GetIndexFromCoord(row, col)]; }
			set { _matrix[GetIndexFromCoord(row, col)] = value; }
		}

		public bool IsValid(Coord coord)
		{
			if (coord.row < 0 || coord.row >= height || coord.col < 0 || coord.col >= width)
			{
				return false;
			}

			return true;
		}

		public List<TCell> matrix
		{
			get { return _matrix; }
		}
		
		private int GetIndexFromCoord(int row, int col)
		{
			return (row * width) + col;
		}
	}
}
