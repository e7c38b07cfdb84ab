/*
 * Builds and drives the replay view of a hex battlefield. GenerateReplayField reads the static
 * FieldModel, which must already hold the walker orientation, non-empty cells and entrances. It
 * creates one hex controller per cell and registers it in the static HexesByCoord map. It then
 * replays the fight logs into per-turn hex states and draws background grid lines. ScrollTo
 * remembers its target in _center so OnDragFinished can spring back to it, and OnDestroy clears
 * both static collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;
using Zenmetor.ContractKiller3.Model.ClanWars;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    public class CktvFieldController : MonoBehaviour
    {
        /// <summary>
        /// Grid rows and columns run from -GRID_RANGE up to GRID_RANGE - 1, so -25 through 24.
        /// </summary>
        private const int GRID_RANGE = 25;
        protected const string HEXAGON_PREFAB = "ClanWars/Prefabs/CktvHexagon";
        protected const string GRIDLINE_PREFAB = "ClanWars/Prefabs/GridLine";

        public UIScrollView scrollView;
        public UIScrollChildTo scrollChildTo;
        public Vector2 cellSize;
        public float padding;
        public UICamera fieldCamera;
        public Transform gridContainer;

        [NonSerialized]
        [HideInInspector]
        internal CktvHexagonVisualController blinkingHex;

        private Transform _transform;
        private Transform _center;
        private bool _gridCreated;
        private bool _freeOnDragFinish;

        /// <summary>
        /// Static, so every instance of this controller shares it until OnDestroy cleans it up.
        /// </summary>
        public static readonly CktvFieldModel FieldModel = new CktvFieldModel();
        /// <summary>
        /// Static map from coordinate to hex. PrepareReplayField and OnDestroy clear it, and the
        /// restore, scroll and status methods read it.
        /// </summary>
        internal static readonly Dictionary<Coord, CktvHexagonVisualController> HexesByCoord = new Dictionary<Coord, CktvHexagonVisualController>(100);

        public bool freeOnDragFinish
        {
            get { return _freeOnDragFinish; }
            // Setting this also sets restrictWithinPanel. While it is true, OnDragFinished does
            // not spring back to _center.
            set
            {
                _freeOnDragFinish = value;
                scrollView.restrictWithinPanel = _freeOnDragFinish;
            }
        }

        /// <summary>
        /// Hexes must exist before the grid is drawn, and FieldModel must be filled before this
        /// call.
        /// </summary>
        public void GenerateReplayField(CktvReplayData replayData)
        {
            PrepareReplayField(replayData);
            CreateGrid(FieldModel.walker.orientation);
        }


        public void Center()
        {
            scrollView.ResetPosition();
            // A drag amount of 0.5 on both axes puts the view in the middle. Statuses are then
            // refreshed at once instead of through a spring callback.
            scrollView.SetDragAmount(0.5f, 0.5f, false);
            UpdateHexStatuses();
        }

        /// <summary>
        /// Rewinds every hex to its state at the given turn. An unknown coord leaves the scroll
        /// position unchanged.
        /// </summary>
        public void RestoreCellsAtTurn(int turn, Coord coord)
        {
            foreach (CktvHexagonVisualController cktvHex in HexesByCoord.Values) cktvHex.RestoreStateAtTurn(turn);
            ScrollTo(coord);

        }

        /// <summary>
        /// The target is stored as _center so a later drag can snap back to it. With no callback
        /// given, UpdateHexStatuses runs when the spring finishes.
        /// </summary>
        public void ScrollTo(Transform tr, SpringPanel.OnFinished onFinished = null)
        {
            this._center = tr;
            scrollChildTo.onFinished = onFinished ?? new SpringPanel.OnFinished(UpdateHexStatuses);
            scrollChildTo.ScrollToChild(tr);
        }        
       
        /// <summary>
        /// A coord with no hex does nothing. Otherwise the previous blinking hex gets its scale
        /// reset and PlayOrStopLoseAnimation(true) before the new hex takes its place.
        /// </summary>
        public void ScrollTo(Coord coord, SpringPanel.OnFinished onFinished = null)
        {
            CktvHexagonVisualController hex;
            HexesByCoord.TryGetValue(coord, out hex);

            if (hex != null)
            {
                if (blinkingHex != null)
                {
                    blinkingHex.blinkRoot.localScale = Vector3.one;
                    blinkingHex.PlayOrStopLoseAnimation(true);
                }

                blinkingHex = hex;
                ScrollTo(blinkingHex.cachedTransform, onFinished);
            }
        }

        private void Awake()
        {
            _transform = transform;
        }

        private void Start()
        {
            StartCoroutine(FixLayerCoroutine());
        }

        /// <summary>
        /// The statics outlive this object, so they are emptied here for the next field.
        /// </summary>
        private void OnDestroy()
        {
            HexesByCoord.Clear();
            FieldModel.CleanUp();
            _center = null;
            blinkingHex = null;
        }

        private void UpdateHexStatuses()
        {
            foreach (CktvHexagonVisualController cktvHex in HexesByCoord.Values) cktvHex.UpdateStatus();
            // The callback is cleared so it cannot fire again on a later scroll.
            scrollChildTo.onFinished = null;
        }

        private void PrepareReplayField(CktvReplayData replayData)
        {
            // This can run before Awake has cached the transform.
            if (_transform == null) _transform = transform;

            HexesByCoord.Clear();

            HexFieldOrientation orientation = FieldModel.walker.orientation;
            List<ClanWarsCellData> cells = FieldModel.nonEmptyCells;
            foreach (ClanWarsCellData cell in cells)
            {
                CktvHexagonVisualController cktvHex = CreateCktvHexagonVisualController(cell, orientation);
                HexesByCoord[cell.coord] = cktvHex;
            }

            // The turn index is the log's position in the list, so the first fight log is turn 0.
            int turn = 0;
            foreach (CktvFightLog fightLog in replayData.fightLogs)
            {
                CktvHexagonVisualController hex;
                HexesByCoord.TryGetValue(fightLog.coord, out hex);
                if (hex != null)
                {
                    // The fought cell becomes GoodCell on a win and EnemyWinCell otherwise. Log
                    // coords with no hex are skipped.
                    hex.SetStateAtEndOfTurn(turn, fightLog.win ? CellStatus.GoodCell : CellStatus.EnemyWinCell);
                }

                foreach (Coord coord in fightLog.fogOpenedThisTurn)
                {
                    // TryGetValue sets hex to null on a miss, so a stale value from the fight cell
                    // is not reused.
                    HexesByCoord.TryGetValue(coord, out hex);
                    if (hex != null)
                    {
                        // Cells revealed from fog this turn become EnemyCell if they hold a
                        // defender, else GoodCell.
                        hex.SetStateAtEndOfTurn(turn, hex.cell.hasDefender ? CellStatus.EnemyCell : CellStatus.GoodCell);
                    }
                }

                turn++;
            }
        }

        private CktvHexagonVisualController CreateCktvHexagonVisualController(ClanWarsCellData cell, HexFieldOrientation orientation)
        {
            // The hex is instantiated under this object. Its grid offset is added to the prefab's
            // own local position, and its scale is forced to one.
            CktvHexagonVisualController hex = UIElement.CreateNGUI<CktvHexagonVisualController>(HEXAGON_PREFAB, _transform);
            hex.Init(cell, FieldModel.entrances.Contains(cell.coord));
            Transform tr = hex.transform;
            tr.localPosition += HexagonUtils.ToVec3(hex.coord, orientation, cellSize, padding);
            tr.localScale = Vector3.one;
            return hex;
        }

        private IEnumerator FixLayerCoroutine()
        {
            //по непонятным причинам родитель HUD не имеет стандартный layer
            int layer = LayerMask.NameToLayer("Enemy");
            // The layer is applied once before the first yield, then checked every frame for 10
            // more frames. The camera copies the scroll view's layer.
            if (scrollView.gameObject.layer != layer)
            {
                NGUITools.SetLayer(scrollView.gameObject, layer);
                NGUITools.SetLayer(fieldCamera.gameObject, scrollView.gameObject.layer);
            }

            yield return null;

            for (int i = 0; i < 10; i++)
            {
                if (scrollView.gameObject.layer != layer)
                {
                    NGUITools.SetLayer(scrollView.gameObject, layer);
                    NGUITools.SetLayer(fieldCamera.gameObject, scrollView.gameObject.layer);
                }
                yield return null;
            }

            // The drag handler is attached only after the loop ends, so there is no snap-back
            // during roughly the first 11 frames.
            scrollView.onDragFinished = OnDragFinished;
        }

        private void OnDragFinished()
        {
            if (_center != null && !freeOnDragFinish)
            {
                ScrollTo(_center);
            }
        }

        internal void CreateGrid(HexFieldOrientation orientation)
        {
            // x is -2 times the x of column -GRID_RANGE, and y is -2 times the y of row
            // GRID_RANGE. These serve as line lengths, truncated to int.
            Vector3 width = ToVec3(0, -GRID_RANGE, orientation);
            float x = width.x * -2;
            float y = ToVec3(GRID_RANGE, 0, orientation).y * -2;

            // The grid is built at most once per instance. It is skipped when the quality setting
            // removes marked objects.
            if (!_gridCreated && !Env.qualitySettings.Quality.currentQuality.removeMarkedObjectsFromLevel)
            {
                _gridCreated = true;
                Vector3 cellRect = ToVec3(1, 1, orientation);
                // Each row gets two horizontal lines, half a cell height above and below its
                // center. With a range of 25 that makes 100 lines.
                for (int i = -GRID_RANGE; i < GRID_RANGE; i++)
                {
                    Vector3 vec = ToVec3(i, 0, orientation);
                    CreateGridLine(new Vector3(x * -0.5f, vec.y - cellRect.y * 0.5f), (int)x, false);
                    CreateGridLine(new Vector3(x * -0.5f, vec.y + cellRect.y * 0.5f), (int)x, false);
                }

                // A step of 2 gives lines only around every second column: 25 columns and 50
                // lines, each half a cell width left and right.
                for (int i = -GRID_RANGE; i < GRID_RANGE; i += 2)
                {
                    Vector3 vec = ToVec3(0, i, orientation);
                    CreateGridLine(new Vector3(vec.x - cellRect.x * 0.5f, y * 0.5f - cellRect.y * 0.5f), (int)y, true);
                    CreateGridLine(new Vector3(vec.x + cellRect.x * 0.5f, y * 0.5f - cellRect.y * 0.5f), (int)y, true);
                }
            }

        }
        private void CreateGridLine(Vector3 pos, int width, bool rotate)
        {
            UISpriteZeroBounds gridLine = Utils.LoadAndInstantiate(GRIDLINE_PREFAB).GetComponent<UISpriteZeroBounds>();
            Transform tr = gridLine.transform;
            // The world position is truncated to whole units before the line is reparented into
            // gridContainer.
            tr.position = new Vector3((int)pos.x, (int)pos.y);
            Utils.PlaceUnderAndApplyLayer(gridLine.gameObject, gridContainer);
            gridLine.width = width;

            // A -90° turn around z makes the line vertical.
            if (rotate)
            {
                tr.Rotate(new Vector3(0, 0, 1), -90);
            }
        }

        /// <summary>
        /// Reorders the arguments into the overload that takes orientation, size and padding first.
        /// </summary>
        private Vector3 ToVec3(int row, int col, HexFieldOrientation orientation)
        {
            return HexagonUtils.ToVec3(orientation, cellSize, padding, row, col);
        }
    }
}
