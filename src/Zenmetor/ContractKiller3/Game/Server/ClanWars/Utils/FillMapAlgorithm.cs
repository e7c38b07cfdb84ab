/*
 * Strategy for placing clan defenders on the hexagonal map; it returns a coordinate-to-defender
 * assignment built from the unassigned defenders and coordinates it is given.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server.ClanWars.Utils
{
	public interface FillMapAlgorithm
	{
		Dictionary<Coord, ClanMemberState> GetDefendersSetup(HexagonalFieldWalker<ClanWarFieldCellRef> walker, ClanInventoryData inventory, HashSet<ClanMemberState> unassignedDefenders, List<Coord> unassignedCoords);
	}
}
