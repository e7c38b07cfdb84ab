using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// The field of the clan war under way: the enemy base map (the war's clanWarFieldId) and the
    /// state of each of its cells, kept in the clan state. Cells start Idle; entrances open
    /// first, an attack on a cell starts a fight there (a cell with no defender is won at once),
    /// and a won cell opens its idle neighbours. Each cell change is dispatched on cellUpdated.
    /// </summary>
    public class ClanWarsFieldRules
    {
        public readonly EventDispatcher<ClanWarsCellData> cellUpdated = new EventDispatcher<ClanWarsCellData>();

        private readonly ClanRules _clanRules;
        private readonly PlayRules _playRules;

        public ClanWarsFieldRules(ClanRules clanRules, PlayRules playRules)
        {
            _clanRules = clanRules;
            _playRules = playRules;
        }

        private ClanWarFieldRef fieldRef
        {
            get { return _playRules.reference.Get<ClanWarFieldRef>((InternedString) _clanRules.GetClanState().war.clanWarFieldId); }
        }

        public HexagonalFieldWalker<ClanWarFieldCellRef> cellRefWalker
        {
            get { return fieldRef.GetWalker(); }
        }

        /// <summary>
        /// Walks the cells of the war; a war whose cells are not laid out yet gets one Idle cell
        /// for each cell of its map.
        /// </summary>
        public HexagonalFieldWalker<ClanWarsCellData> cellDataWalker
        {
            get
            {
                var state = _clanRules.GetClanState();
                var map = fieldRef;
                if (state.warCellData == null || state.warCellData.matrix == null || state.warCellData.matrix.Count != map.width * map.height)
                {
                    var cells = new List<ClanWarsCellData>(map.width * map.height);
                    map.GetWalker().GoThroughAll(cellRef =>
                    {
                        var cell = new ClanWarsCellData();
                        cell.init(cellRef.row, cellRef.col);
                        cells.Add(cell);
                        return false;
                    });
                    state.warCellData = new CellDataMatrixModel(map.height, map.width, cells);
                }
                return new HexagonalFieldWalker<ClanWarsCellData>(state.warCellData, map.orientation);
            }
        }

        public HexFieldOrientation fieldOrientation
        {
            get { return fieldRef.orientation; }
        }

        public int width
        {
            get { return fieldRef.width; }
        }

        public int height
        {
            get { return fieldRef.height; }
        }

        public ClanWarsCellData this[Coord coord]
        {
            get { return cellDataWalker.GetMatrix()[coord]; }
        }

        public ClanWarsCellData this[int row, int col]
        {
            get { return this[new Coord(row, col)]; }
        }

        public bool IsValid(Coord coord)
        {
            return cellDataWalker.GetMatrix().IsValid(coord);
        }

        public ClanWarFieldCellRef GetCellRefFromCellData(ClanWarsCellData cell)
        {
            return cellRefWalker.GetMatrix()[cell.ToCoord()];
        }

        /// <summary>
        /// Makes every idle entrance cell available for attack.
        /// </summary>
        public void OpenEntrances()
        {
            var refs = cellRefWalker;
            cellDataWalker.GoThroughAll(cell =>
            {
                if (cell.status == CellStatus.Idle && refs.GetMatrix()[cell.ToCoord()].type == CellType.Entrance)
                {
                    SetStatus(cell, CellStatus.Available);
                }
                return false;
            });
        }

        public void Attack(Coord coord)
        {
            var cell = this[coord];
            if (cell.hasDefender)
            {
                SetStatus(cell, CellStatus.Fight);
            }
            else
            {
                Win(coord);
            }
        }

        public void Win(Coord coord)
        {
            var walker = cellDataWalker;
            var refs = cellRefWalker;
            walker.SetCurrentCoord(coord);
            SetStatus(walker.currentCell, CellStatus.Win);

            walker.SetCurrentCoord(coord);
            foreach (var neighbour in walker.GetFilteredNeighbours(c => c.status == CellStatus.Idle && refs.GetMatrix()[c.ToCoord()].type != CellType.Empty))
            {
                SetStatus(neighbour, CellStatus.Available);
            }
        }

        public void Lose(Coord coord)
        {
            SetStatus(this[coord], CellStatus.Lose);
        }

        private void SetStatus(ClanWarsCellData cell, CellStatus status)
        {
            cell.status = status;
            cellUpdated.Dispatch(cell);
        }
    }
}
