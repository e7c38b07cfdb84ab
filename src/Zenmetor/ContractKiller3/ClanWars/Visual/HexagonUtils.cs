/*
 * Converts a field row and column to the local centre of a hex, stepping columns by 0.75 cell
 * widths and rows downward by one cell height.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model.ClanWars;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public static class HexagonUtils
	{
		public static Vector3 ToVec3(this Coord coord, FieldVisualController visual)
		{
			return ToVec3(coord, visual.GetFieldOrientation(), visual.cellSize, visual.padding);
		}

		public static Vector3 ToVec3(this Coord coord, HexFieldOrientation orientation, Vector2 cellSize, float padding)
		{
			// Padding widens the cell while height keeps the aspect ratio: cellSize (100,80),
			// padding 10, OddLower, row 2, col 3 gives 110 by 88 and (247.5, -220).
			float ratio = cellSize.x / cellSize.y;
			cellSize.x += padding;
			cellSize.y = cellSize.x / ratio;

			var koeff = orientation != HexFieldOrientation.OddLower ? 1 : -1;
			// Only positive odd columns shift by half a cell, upward unless OddLower.
			var offset = coord.col > 0 && coord.col % 2 != 0 ? 0.5f * koeff : 0;

			return new Vector3(cellSize.x * 0.75f * (coord.col), cellSize.y * offset + cellSize.y * -1 * (coord.row));
		}

		public static Vector3 ToVec3(this HexFieldOrientation orientation, Vector2 cellSize, float padding, int row, int col)
		{
			float ratio = cellSize.x / cellSize.y;
			cellSize.x += padding;
			cellSize.y = cellSize.x / ratio;

			var koeff = orientation != HexFieldOrientation.OddLower ? 1 : -1;
			var offset = col > 0 && col % 2 != 0 ? 0.5f * koeff : 0;

			return new Vector3(cellSize.x * 0.75f * (col), cellSize.y * offset + cellSize.y * -1 * (row));
		}
	}
}
