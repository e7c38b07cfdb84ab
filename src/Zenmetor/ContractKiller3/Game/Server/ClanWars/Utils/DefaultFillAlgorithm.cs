/*
 * Assigns defenders to free cells in random order: the coord list is shuffled in place, then each
 * coord takes the first remaining defender, which is removed from the set, until either runs out.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server.ClanWars.Utils;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.Game.Server.ClanWars.Utils
{
	public class DefaultFillAlgorithm : FillMapAlgorithm
	{
		public Dictionary<Coord, ClanMemberState> GetDefendersSetup(HexagonalFieldWalker<ClanWarFieldCellRef> walker, ClanInventoryData inventory, HashSet<ClanMemberState> unassignedDefenders, List<Coord> unassignedCoords)
		{
			Dictionary<Coord, ClanMemberState> newSetup = new Dictionary<Coord, ClanMemberState>();
			
			unassignedCoords.Shuffle();
			
			foreach (var coord in unassignedCoords)
			{
				if (unassignedDefenders.Count == 0)
				{
					break;
				}

				// HashSet order is undefined, so which defender goes first is unspecified.
				var defender = unassignedDefenders.First();
				
				newSetup.Add(coord, defender);
				unassignedDefenders.Remove(defender);
			}
			
			return newSetup;
		}
	}
}
