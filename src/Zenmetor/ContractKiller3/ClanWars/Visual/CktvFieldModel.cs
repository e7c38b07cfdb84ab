/*
 * Builds the per-replay model of a hexagonal clan-war field. InitCktvFieldModel clears earlier
 * state, loads the field reference and maps each defended coordinate to a member state, with fight
 * logs overriding a placeholder. It then walks every cell, creating cell data, copying defender
 * details into defended cells and grouping real defenders' coordinates by nickname. Afterwards it
 * builds a hexagonal walker over all cells and computes bridges per defender. DoesCellHasBridge
 * and GetActiveBridgeIndex read the current status of the stored cell objects, so they reflect
 * statuses written into those objects later, and they need InitCktvFieldModel to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class CktvFieldModel : IBridgesProvider
	{
		/// <summary>
		/// Keyed by defender nickname. The per-coordinate int is the neighbour index that
		/// GetActiveBridgeIndex passes to the walker.
		/// </summary>
		public readonly Dictionary<string, Dictionary<Coord, int>> bridgesMap = new Dictionary<string, Dictionary<Coord, int>>();
		public readonly List<ClanWarsCellData> nonEmptyCells = new List<ClanWarsCellData>(100);
		public readonly Dictionary<Coord, CktvReplayMemberState> coord2Defender = new Dictionary<Coord, CktvReplayMemberState>(100);
		public readonly Dictionary<Coord, ClanWarsCellData> cellsByCoord = new Dictionary<Coord, ClanWarsCellData>(100);
		public readonly Dictionary<String, List<Coord>> coordsByDefender = new Dictionary<String, List<Coord>>();
		public readonly HashSet<Coord> entrances = new HashSet<Coord>();

		/// <summary>
		/// Shared placeholder for defended coordinates that have no fight log. It is recognised by
		/// reference, so such cells get defender fields but stay out of coordsByDefender and the
		/// bridge calculation.
		/// </summary>
		private static readonly CktvReplayMemberState _unknownDefender = new CktvReplayMemberState{
			nickName = "MUST_BE_NONEMPTY"
		};

		/// <summary>
		/// Holds every walked cell, Empty ones included, in walk order, and backs the matrix model.
		/// nonEmptyCells omits Empty cells.
		/// </summary>
		private readonly List<ClanWarsCellData> _cellData = new List<ClanWarsCellData>(100);

		public HexagonalFieldWalker<ClanWarsCellData> walker { get; private set; }
		public ClanWarFieldRef fieldRef { get; private set; }
		public int fieldHeight { get; private set; }
		
		public void CleanUp()
		{
			walker = null;
			fieldRef = null;
			bridgesMap.Clear();
			_cellData.Clear();
			nonEmptyCells.Clear();
			coord2Defender.Clear();
			cellsByCoord.Clear();
			coordsByDefender.Clear();
			entrances.Clear();
		}

		public void InitCktvFieldModel(CktvReplayData replayData)
		{
			// Clearing first lets one instance be reused for successive replays without stale
			// entries.
			CleanUp();
			
			fieldRef = Env.play.reference.Get<ClanWarFieldRef>((Zenmetor.StringInterning.InternedString)replayData.clanWarFieldId);
			fieldHeight = fieldRef.height;

			if (replayData.defenders != null)
				foreach (var defCoord in replayData.defenders)
					coord2Defender[defCoord] = _unknownDefender;

			foreach (var fightLog in replayData.fightLogs)
				coord2Defender[fightLog.coord] = fightLog.defenderState;

			var glinchhousefieldwalker = fieldRef.GetWalker();

			glinchhousefieldwalker.GoThroughAll(cellRef =>
			{
				Coord coord = CellUtils.ToCoord(cellRef);
				var cellData = new ClanWarsCellData();
				cellData.init(cellRef.row, cellRef.col);
				// Added before the type check, so this list covers Empty cells too. The matrix
				// model built after the walk receives height, width and this list.
				_cellData.Add(cellData);
				
				switch (cellRef.type)
				{
					case CellType.Empty:
						// Empty cells stop here, so they never reach cellsByCoord or nonEmptyCells
						// and get no defender.
						return false;
					case CellType.Entrance:
						entrances.Add(coord);			
						break;
				}	
				
				CktvReplayMemberState defender;
				coord2Defender.TryGetValue(coord, out defender);
				if (defender != null)
				{
					MergeCellWithCktvMember(cellData, defender);
					if (!ReferenceEquals(defender, _unknownDefender))
					{
						// Grouping is by nickname, so all cells held by the same nickname collect
						// into one list.
						string playerId = defender.nickName;
						List<Coord> defenderCoords;
						coordsByDefender.TryGetValue(playerId, out defenderCoords);
						if (defenderCoords == null)
						{
							defenderCoords = new List<Coord>();
							coordsByDefender[playerId] = defenderCoords;
						}
						defenderCoords.Add(coord);
					}
				}
				
				cellsByCoord[coord] = cellData;
				nonEmptyCells.Add(cellData);
				return false;
			});
			
			var fieldModel = new CellDataMatrixModel(fieldRef.height, fieldRef.width, _cellData);
			walker = new HexagonalFieldWalker<ClanWarsCellData>(fieldModel, fieldRef.orientation);
			
			foreach(var kvp in coordsByDefender){
				string defender = kvp.Key;
				var playerBenchmarks = kvp.Value;
				// Each defender's bridges are calculated from only that defender's own cell
				// coordinates.
				bridgesMap[defender] = ClanMapUtils.CalculateBridges(playerBenchmarks, walker);
			}
		}
		
		private static void MergeCellWithCktvMember(ClanWarsCellData cell, CktvReplayMemberState defender)
		{
			var cleanerState = defender;
			// playerId is set to the nickname, so the bridgesMap lookups by cell.defender.playerId
			// hit the nickname keys built above.
			cell.defender.playerId = cleanerState.nickName;
			cell.defender.nickName = cleanerState.nickName;
			cell.defender.rank = (ClanMemberState.Rank) cleanerState.rank;
			cell.defender.dronePower = cleanerState.dronePower;
			cell.defender.power = cleanerState.power;
			cell.defender.tier = cleanerState.tier;
		}
		
		public bool DoesCellHasBridge(Coord coord)
		{
			ClanWarsCellData cell;
			cellsByCoord.TryGetValue(coord, out cell);
			if (cell == null)
				return false;
			if (!cell.hasDefender)
				return false;
			// Idle and Available cells never show a bridge.
			if (cell.status == CellStatus.Idle || cell.status == CellStatus.Available)
				return false;
			string defender = cell.defender.playerId;
			if (String.IsNullOrEmpty(defender))
				return false;
			Dictionary<Coord, int> bridgesMap;
			this.bridgesMap.TryGetValue(defender, out bridgesMap);
			// True when the defender has any bridge entry at all, even if none is for this
			// coordinate.
			return bridgesMap != null && bridgesMap.Any();
		}
		
		/// <summary>
		/// Returns a neighbour index only when the cell is neither Idle nor Available, its defender
		/// has a bridge entry at this coordinate, and the neighbour in that direction exists and is
		/// also neither Idle nor Available. In every other case it returns -1.
		/// </summary>
		public int GetActiveBridgeIndex(Coord coord)
		{
			ClanWarsCellData cell;
			cellsByCoord.TryGetValue(coord, out cell);
			if (cell != null && cell.hasDefender)
			{
				if (cell.status == CellStatus.Idle || cell.status == CellStatus.Available)
					return -1;
				Dictionary<Coord, int> bridgesMap;
				this.bridgesMap.TryGetValue(cell.defender.playerId, out bridgesMap);
				if (bridgesMap  != null  && bridgesMap.Count > 0)
				{
					int bridgeIndex;
					if (bridgesMap.TryGetValue(coord, out bridgeIndex))
					{
						// Moves the shared walker, so the neighbour lookup below is relative to
						// this coordinate.
						walker.SetCurrentCoord(coord);
						var neighbourCoord = walker.GetNeighbourCoord(bridgeIndex);
						ClanWarsCellData nextCell;
						cellsByCoord.TryGetValue(neighbourCoord, out nextCell);
						if (nextCell == null || nextCell.status == CellStatus.Idle || nextCell.status == CellStatus.Available)
							return -1;
						
						return bridgeIndex;
					}
				}
			}
			return -1;
		}
	}
}
