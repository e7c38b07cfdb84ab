/*
 * Fills free cells farthest from the entrance first: coords are sorted in place by descending
 * minStepsToEntr, then row, then column, and each takes the next remaining defender from the set
 * until coords or defenders run out.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server.ClanWars.Utils;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.Game.Server.ClanWars.Utils
{
	public class EntranceLowPriorityFillAlgorithm : FillMapAlgorithm
	{
		public Dictionary<Coord, ClanMemberState> GetDefendersSetup(HexagonalFieldWalker<ClanWarFieldCellRef> walker, ClanInventoryData inventory, HashSet<ClanMemberState> unassignedDefenders, List<Coord> unassignedCoords)
		{
			unassignedCoords.Sort((Coord a, Coord b) =>
			{
				// The comparer moves the walker's current coord, so the walker is left on
				// whichever cell was compared last.
				walker.SetCurrentCoord(a);
				var cellA = walker.currentCell;

				walker.SetCurrentCoord(b);
				var cellB = walker.currentCell;

				int stepsOrder;
				int rowOrder;
				
				// Negating CompareTo reverses the order: steps 3 against 1 gives -1, so the 3-step
				// cell sorts first.
				stepsOrder = -cellA.minStepsToEntr.CompareTo(cellB.minStepsToEntr);
				if (stepsOrder != 0)
				{
					return stepsOrder; 
				}
				rowOrder = cellA.row.CompareTo(cellB.row);
				if (rowOrder != 0)
				{
					return rowOrder;
				}
				return cellA.col.CompareTo(cellB.col);
			});
			
			
			Dictionary<Coord, ClanMemberState> newSetup = new Dictionary<Coord, ClanMemberState>();
			
			foreach (var coord in unassignedCoords)
			{
				if (unassignedDefenders.Count == 0)
				{
					break;
				}

				var defender = unassignedDefenders.First();
				
				newSetup.Add(coord, defender);

				unassignedDefenders.Remove(defender);
			}
			
			return newSetup;
		}
	}
}
