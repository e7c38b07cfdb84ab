/*
 * Works out which clan members defend no cell of the equipped base map and which CENTER or BASIC
 * cells have no defender, then hands both sets to a FillMapAlgorithm and writes its picks back
 * into the defenders setup, a dictionary from Coord.ToString() keys to player ids.
 * FillUnassignedData runs first, since PreFillField only consumes its two output collections. The
 * other helpers do hex-grid geometry on coord lists: picking a central or top-left member,
 * building a tree of neighbour indices by depth-first search, and testing whether a defender's
 * cells around a point would split apart without it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server.ClanWars.Utils;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class ClanMapUtils
	{
		/// <summary>
		/// Appends to the two caller-supplied collections rather than replacing them.
		/// unassignedDefenders ends as members minus every member whose id owns at least one CENTER
		/// or BASIC cell; setup entries naming players outside members are ignored.
		/// </summary>
		public static void FillUnassignedData(ClanInventoryData inventory, HashSet<ClanMemberState> members,
			IReference reference, HashSet<ClanMemberState> unassignedDefenders,
			List<Coord> unassignedCoords)
		{
			HashSet<ClanMemberState> defendersAssigned = new HashSet<ClanMemberState>();
			HashSet<ClanMemberState> defendersTotal = members;

			// Add throws if two members share a playerId, so members must have distinct ids.
			Dictionary<string, ClanMemberState> membersDict = new Dictionary<string, ClanMemberState>();
			foreach (var member in members)
			{
				membersDict.Add(member.player_info.playerId, member);
			}
			
			HexagonalFieldWalker<ClanWarFieldCellRef> walker = GetWalker(inventory.GetEquippedBaseMap(), reference);
			walker.GoThroughAll(
				cell =>
				{
					if (cell.type.Equals(CellType.CENTER) || cell.type.Equals(CellType.BASIC))
					{
						var coord = cell.ToCoord();
						
						var defenderId = GetDefender(inventory.GetMapDefendersSetup(), coord);
						if (string.IsNullOrEmpty(defenderId))
						{
							unassignedCoords.Add(coord);
						}
						else
						{
							ClanMemberState member = null;
							if (membersDict.TryGetValue(defenderId, out member))
							{
								defendersAssigned.Add(member);
							}
						}
					}
					return false;
				}
			);
			
			// UnionWith copies members into the output set, so the caller's members set is left
			// unchanged.
			unassignedDefenders.UnionWith(defendersTotal);
			unassignedDefenders.ExceptWith(defendersAssigned);
			
			// When defenders remain but every cell is taken, each defender holding two or more
			// cells offers one: the first whose loss would not split its other cells, per
			// HasUnlinkedNeighbours. The cell keeps its setup entry until the fill algorithm
			// reassigns it.
			if (unassignedDefenders.Count > 0 && unassignedCoords.Count == 0)
			{
				var coordsByDefenders = GetCoordsOfDefenders(inventory.GetMapDefendersSetup());
				foreach (var kv in coordsByDefenders)
				{
					var coordsForDefender = kv.Value;
					if (coordsForDefender.Count <= 1)
					{
						continue;
					}
					foreach (var coord in coordsForDefender)
					{
						bool hasUnlinkedNeighbours = HasUnlinkedNeighbours(walker, coord, kv.Key, inventory.GetMapDefendersSetup());
						if (hasUnlinkedNeighbours)
						{
							continue;
						}
						else
						{
							unassignedCoords.Add(coord);
							break;
						}
					}
				}
			}
		}

		public static void PreFillField(IReference reference, ClanInventoryData data, HashSet<ClanMemberState> clanMembers, FillMapAlgorithm algorithm)
		{
			HashSet<ClanMemberState> unassignedDefenders = new HashSet<ClanMemberState>();
			List<Coord> unassignedCoords = new List<Coord>();
			
			FillUnassignedData(data, clanMembers, reference, unassignedDefenders, unassignedCoords);
			PreFillField(reference, data, clanMembers, unassignedDefenders, unassignedCoords, algorithm);
		}
		
		/// <summary>
		/// Each returned coord is written as coordStr to playerId, overwriting any earlier owner of
		/// that cell; the algorithm may also change the two input collections.
		/// </summary>
		public static void PreFillField(IReference reference, ClanInventoryData data, HashSet<ClanMemberState> clanMembers,
			HashSet<ClanMemberState> unassignedDefenders, List<Coord> unassignedCoords, FillMapAlgorithm algorithm)
		{
			HexagonalFieldWalker<ClanWarFieldCellRef> walker = GetWalker(data.GetEquippedBaseMap(), reference);
			
			var toAdd = algorithm.GetDefendersSetup(walker, data, unassignedDefenders, unassignedCoords);
			foreach (var kv in toAdd)
			{
				var coordStr = kv.Key.ToString();
				data.GetMapDefendersSetup()[coordStr] = kv.Value.player_info.playerId;
			}

			return;
		}

		/// <summary>
		/// Returns null when the coord has no entry, because TryGetValue leaves the out string at
		/// its default.
		/// </summary>
		public static string GetDefender(Dictionary<string, string> defendersSetup, Coord coord)
		{
			string playerId;
			defendersSetup.TryGetValue(coord.ToString(), out playerId);
			return playerId;
		}

		public static HexagonalFieldWalker<ClanWarFieldCellRef> GetWalker(string mapId, IReference reference)
		{
			return GetFieldRef(mapId, reference).GetWalker();
		}

		public static ClanWarFieldRef GetFieldRef(string mapId, IReference reference)
		{
			return reference.Get<ClanWarFieldRef>(
				(InternedString)mapId);
		}

		/// <summary>
		/// Reads the map id from the reference key clan_wars_default_field, falling back to an
		/// empty string, and adds the map before equipping it.
		/// </summary>
		public static void SetDefaultField(ClanInventoryData data, IReference reference)
		{
			string defaultMapId = RefUtils.GetStringOrDefault(reference, "clan_wars_default_field", string.Empty);
			data.AddBaseMap(defaultMapId);
			data.EquipMapToBase(defaultMapId);
		}

		/// <summary>
		/// Returns the coord nearest the centre of the bounding box; an empty list gives (0,0) and
		/// one or two coords give the first. Example: rows 0..2 and cols 0..3 give centre row 1 and
		/// col (3-0)/2+0 = 1, as integer division rounds down. Ties keep the earliest coord.
		/// </summary>
		public static Coord GetCenterCoord(List<Coord> coords)
		{
			if (coords.Count == 0)
			{
				return new Coord(0, 0);
			}

			if (coords.Count > 0 && coords.Count <= 2)
			{
				return coords[0];
			}

			int minCol = int.MaxValue;
			int maxCol = int.MinValue;
			int minRow = int.MaxValue;
			int maxRow = int.MinValue;
			
			for (int i = 0; i < coords.Count; i++)
			{
				var coord = coords[i];
				minCol = Math.Min(minCol, coord.col);
				maxCol = Math.Max(maxCol, coord.col);
				minRow = Math.Min(minRow, coord.row);
				maxRow = Math.Max(maxRow, coord.row);
			}

			int centerCol = (maxCol - minCol) / 2 + minCol;
			int centerRow = (maxRow - minRow) / 2 + minRow;

			Coord center = new Coord(centerRow, centerCol);

			float minSqrMagn = float.MaxValue;
			int index = -1;
			for (int i = 0; i < coords.Count; i++)
			{
				Coord diff = coords[i] - center;
				float sqrMagn = diff.SqrMagnitude();
				if (sqrMagn < minSqrMagn)
				{
					minSqrMagn = sqrMagn;
					index = i;
				}
			}

			return coords[index];
		}

		public static Dictionary<string, List<Coord>> GetCoordsOfDefenders(Dictionary<string, string> defendersSetup)
		{
			Dictionary<string, List<Coord>> dict = new Dictionary<string, List<Coord>>();
			if (defendersSetup == null)
			{
				return dict;
			}
			foreach (var keyValuePair in defendersSetup)
			{
				var defenderId = keyValuePair.Value;
				if (string.IsNullOrEmpty(defenderId))
				{
					continue;
				}
				List<Coord> defenderCoords;
				if (!dict.TryGetValue(defenderId, out defenderCoords))
				{
					defenderCoords = new List<Coord>();
					dict.Add(defenderId, defenderCoords);
				}
				defenderCoords.Add(new Coord(keyValuePair.Key));
			}
			return dict;
		}

		/// <summary>
		/// Finds the coord nearest the point made of the smallest row and smallest column; those
		/// minima may come from different coords, so that point need not be in the list.
		/// </summary>
		public static Coord GetTopLeftCoord(List<Coord> coords)
		{
			if (coords.Count == 0)
			{
				return new Coord(0, 0);
			}

			if (coords.Count == 1)
			{
				return coords[0];
			}

			int minCol = int.MaxValue;
			int minRow = int.MaxValue;
			
			for (int i = 0; i < coords.Count; i++)
			{
				var coord = coords[i];
				minCol = System.Math.Min(minCol, coord.col);
				minRow = System.Math.Min(minRow, coord.row);
			}

			Coord center = new Coord(minRow, minCol);

			float minSqrMagn = float.MaxValue;
			int index = -1;
			for (int i = 0; i < coords.Count; i++)
			{
				Coord diff = coords[i] - center;
				float sqrMagn = diff.SqrMagnitude();
				if (sqrMagn < minSqrMagn)
				{
					minSqrMagn = sqrMagn;
					index = i;
				}
			}

			return coords[index];
		}
		
		/// <summary>
		/// Depth-first walk over neighbours that are in availableCells and not yet traversed. Each
		/// newly reached coord is recorded once, with its neighbour index rotated by three and
		/// wrapped by NEIGHBOURS_COUNT; with six neighbours, index 1 becomes 4. Marking a coord
		/// traversed on entry keeps result.Add from seeing a duplicate key.
		/// </summary>
		public static void LinkBridges<T>(Coord parent, HashSet<Coord> traversedCoords, HashSet<Coord> availableCells, Dictionary<Coord, int> result, HexagonalFieldWalker<T> walker)
			where T : class, ICell, new()
		{
			traversedCoords.Add(parent);

			walker.SetCurrentCoord(parent);
			var neighbourCoords = walker.neighbourCoords;
			
			for (int i = 0; i < neighbourCoords.Count; i++)
			{
				if (neighbourCoords[i] == null || !availableCells.Contains(neighbourCoords[i]) || traversedCoords.Contains(neighbourCoords[i]))
				{
					continue;
				}

				result.Add(neighbourCoords[i], (i + 3) % HexagonalFieldWalker<T>.NEIGHBOURS_COUNT);
				LinkBridges(neighbourCoords[i], traversedCoords, availableCells, result, walker);
			}
		}

		/// <summary>
		/// Fewer than two coords give an empty map. Otherwise the walk starts at GetTopLeftCoord,
		/// which gets no entry itself, and coords not connected to it through the list are left
		/// out.
		/// </summary>
		public static Dictionary<Coord, int> CalculateBridges<T>(List<Coord> coords, HexagonalFieldWalker<T> walker)
			where T : class, ICell, new()
		{
			Dictionary<Coord, int> result = new Dictionary<Coord, int>();
			if (coords.Count <= 1)
			{
				return result;
			}
			Coord start = GetTopLeftCoord(coords);
			HashSet<Coord> traversed = new HashSet<Coord>();
			LinkBridges<T>(start, traversed, new HashSet<Coord>(coords), result, walker);
			return result;
		}

		/// <summary>
		/// True only for a non-empty defenderId that the setup maps this coord to exactly.
		/// </summary>
		public static bool SameDefenderCellFilter(Coord coord, Dictionary<string, string> setup, string defenderId)
		{
			string defenderCoord;
			if (string.IsNullOrEmpty(defenderId) || !setup.TryGetValue(coord.ToString(), out defenderCoord))
			{
				return false;
			}
			return defenderCoord == defenderId;
		}

		/// <summary>
		/// Treats a null entry in the neighbour ring as a slot not held by defenderId. True when,
		/// with two or more held, some held slot has both ring neighbours empty, or when exactly
		/// four are held and two empty slots face each other. Example with six slots: held 0, 2 and
		/// 3 isolates slot 0.
		/// </summary>
		public static bool HasUnlinkedNeighbours<T>(HexagonalFieldWalker<T> walker, Coord center, string defenderId, Dictionary<string, string> defendersSetup) where T : class, ICell, new()
		{
			walker.SetCurrentCoord(center);
			var neighbours = walker.GetFilteredNeighbours(cell => SameDefenderCellFilter(cell.ToCoord(), defendersSetup, defenderId), false);
			
			var circleCount = neighbours.FindAll(c => c != null ).Count;
			if (circleCount > 1)
			{
				for (int i = 0; i < neighbours.Count; i++)
				{
					var nextIdx = (i + 1) % neighbours.Count;
					// C# % keeps the sign, so i = 0 gives -1, which the next line wraps to Count -
					// 1.
					var prevIdx = (i - 1) % neighbours.Count;
					prevIdx += prevIdx >= 0 ? 0 : neighbours.Count;
					if (neighbours[i] != null && neighbours[prevIdx] == null && neighbours[nextIdx] == null)
					{
						return true;
					}
				}
			}
			
			if (circleCount == 4)
			{
				for (int i = 0; i < neighbours.Count; i++)
				{
					if (neighbours[i] == null)
					{
						var oppositeIdx = (i + (neighbours.Count / 2)) % neighbours.Count;
						if (neighbours[oppositeIdx] == null)
						{
							return true;
						}
					}
				}
			}
			
			return false;
		}
	}
}
