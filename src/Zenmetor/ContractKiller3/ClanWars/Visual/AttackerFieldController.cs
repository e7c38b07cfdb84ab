/*
 * Draws and animates the attacker's clan-war hex field: it builds cell views, keeps fog tiles over
 * the neighbours of played cells, and turns server pushes into cell animations. When a push
 * executes, the field rules raise cellUpdated, and OnCellUpdated collects the changed cells in
 * _updatedCells. OnHandlePush runs the push, plays one animation per collected cell, locks touch,
 * and on completion OnAnimationComplete marks the push Done and moves to the next pending one.
 * While the object is inactive, pushes are left pending and FlushPendingPushes replays them
 * instantly in OnEnable; if a changed cell has no view, warRules.OutOfSync is called. A Win cell
 * opens the fog of its neighbours for good until Clear, and any other non-zero status puts fog on
 * neighbours that were not opened.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{

    /// <summary>
    /// Manages clan war field rendering and animating for attacker clan.
    /// </summary>
    public class AttackerFieldController : FieldVisualController
    {
        /// <summary>
        /// The rules are read from Env on every access, so the controller keeps no reference of its
        /// own to them.
        /// </summary>
        private ClanWarsFieldRules _fieldRules { get { return Env.clan.warRules.GetFieldRules(); } }
        /// <summary>
        /// The walker is one shared cursor: UpdateFog moves it with SetCurrentCoord right before it
        /// reads neighbourCoords, so the neighbour list only holds for the last coord that was set.
        /// </summary>
        private HexagonalFieldWalker<ClanWarsCellData> _walker { get { return _fieldRules.cellDataWalker; } }
    
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger() { SetLoggerName("Clan.ClanWar.Visual.AttackerFieldController"); }
        }
    
        /// <summary>
        /// True while an ActionAccord of cell animations runs; during that time OnHandlePush leaves
        /// new pushes pending.
        /// </summary>
        public bool isPlayingAnimations { get { return _currentAnimation != null; } }
        
        private GameAction _currentAnimation;
        /// <summary>
        /// Cells reported by cellUpdated during a push's Execute. Being a set, a cell changed twice
        /// by one push is animated once. UpdateDirtyCells or OnHandlePush empty it.
        /// </summary>
        private HashSet<ClanWarsCellData> _updatedCells = new HashSet<ClanWarsCellData>();
        /// <summary>
        /// Coords whose fog a Win neighbour opened. Entries are only ever set to true and are
        /// emptied by Clear, so ShowFog never covers these coords again until then.
        /// </summary>
        private Dictionary<Coord, bool> _openedFog = new Dictionary<Coord, bool>();
        
        /// <summary>
        /// Adds cell view on clan war field view.
        /// </summary>
        /// <param name="cell">Cell.</param>
        public void AddToField(ClanWarsCellData cell)
        {
            // Cells whose rule reference is Empty get no view and no fog.
            if(_fieldRules.GetCellRefFromCellData(cell).type == CellType.Empty)
            {
                return;
            }
                       
            CellGui cellGui = CreateCellGui(cell.ToCoord());
            cellGui.Init(cell, _scrollView, Env.clan.warRules);
            
            // The fog is updated instantly, so fog around cells that are already played appears
            // without animation when the field is built.
            UpdateFog(cell, true);
        }
        
        /// <summary>
        /// Returns false when no view exists for the cell's coord; UpdateDirtyCells treats that as
        /// the view being out of sync with the data.
        /// </summary>
        public bool UpdateCellGui(ClanWarsCellData cell, bool instant)
        {
            CellGui cellView;
            _cellsGuiByCoord.TryGetValue(cell.ToCoord(), out cellView);
            if(cellView != null)
            {
                cellView.UpdateView(instant);
            }
            else
            {
                return false;
            }
            return true;
        }
        
        public override Zenmetor.ContractKiller3.Model.ClanWars.HexFieldOrientation GetFieldOrientation()
        {
            return _fieldRules.fieldOrientation;
        }
        
        public override void Clear()
        {
            base.Clear();

            touchLocked = false;
            
            _updatedCells.Clear();
            // TerminateCurrentAnimation always ends in OnAnimationComplete, which can mark an
            // executed push Done and hand the next pending push to OnHandlePush.
            TerminateCurrentAnimation();
            
            // destroy fogs
            foreach(var fog in _fogByCoord)
            {
                // Every fog is removed here, then the fog map and the opened set are emptied, so
                // the next build starts with no fog and no opened coords.
                fog.Value.Remove();
            }
            
            _fogByCoord.Clear();
            _openedFog.Clear();
        }
        
        protected override void Start()
        {
            // Removing the handler before adding it keeps a single subscription even if Start runs
            // more than once.
            Env.clan.warRules.pushReceived -= OnPushReceived;
            Env.clan.warRules.pushReceived += OnPushReceived;
            _fieldRules.cellUpdated.AddListener(OnCellUpdated);

            base.Start();
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();

            Env.clan.warRules.pushReceived -= OnPushReceived;
            
            TerminateCurrentAnimation();
            
            _fieldRules.cellUpdated.RemoveListener(OnCellUpdated);
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            
            // Views are redrawn instantly from current data first, then pushes that arrived while
            // the object was inactive are replayed.
            UpdateCellStatuses();
            FlushPendingPushes();
        }

        /// <summary>
        /// A push that arrives while the object is inactive stays in warRules.lastUnhandledPush,
        /// where FlushPendingPushes finds it on the next OnEnable.
        /// </summary>
        private void OnPushReceived(HandleAttackerPushAction push)
        {
            // push is handled on activation
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            OnHandlePush(push);
        }
        
        /// <summary>
        /// Applies every collected cell instantly. Because of the short-circuit, fog is only
        /// touched when the cell has a view. UpdateFog returns true in every branch, so only a
        /// missing view makes this stop, drop the remaining cells and return false. An empty set
        /// returns true.
        /// </summary>
        private bool UpdateDirtyCells()
        {
            if(_updatedCells.Count == 0)
            {
                return true;
            }

            foreach(ClanWarsCellData cell in _updatedCells)
            {
                if(!UpdateCellGui(cell, true) || !UpdateFog(cell, true))
                {
                    _updatedCells.Clear();
                    return false;
                }
            }
            _updatedCells.Clear();
            return true;
        }
        
        private void FlushPendingPushes()
        {
            // Cells changed while the object was inactive are applied before any push; a missing
            // view here means a desync and no push is replayed.
            if(!UpdateDirtyCells())
            {
                Env.clan.warRules.OutOfSync();
                return;
            }

            // The handler is detached while pushes are replayed, so OnPushReceived cannot start an
            // animated push in the middle of this loop.
            Env.clan.warRules.pushReceived -= OnPushReceived;

            HandleAttackerPushAction push = Env.clan.warRules.lastUnhandledPush;

            // Each pending push is executed, its changed cells are applied without animation, and
            // then it is marked Done. The loop ends only when lastUnhandledPush becomes null or a
            // push fails.
            while(push != null)
            {                
                push.Execute();
                
                if(!push.success)
                {
                    // A failed push stays pending; CheckPendingPushes below hands it to
                    // OnHandlePush.
                    break;
                }

                if(!UpdateDirtyCells())
                {
                    // The handler is reattached before OutOfSync so later pushes still reach the
                    // controller; the current push is not marked Done.
                    Env.clan.warRules.pushReceived += OnPushReceived;
                    Env.clan.warRules.OutOfSync();
                    return;
                }

                push.Done();

                push = Env.clan.warRules.lastUnhandledPush;
            }
            Env.clan.warRules.pushReceived += OnPushReceived;

            CheckPendingPushes();
        }

        private void CheckPendingPushes()
        {
            HandleAttackerPushAction push = Env.clan.warRules.lastUnhandledPush;
            if(push != null)
            {
                OnHandlePush(push);
            }
        }
        
        protected override void UpdateSelection(CellGui cell)
        {
            // Clearing the selection (null) is always passed on; only a Win cell without a
            // defender refuses to be selected.
            if(cell != null && !IsSelectable(cell.cell))
            {
                return;
            }

            base.UpdateSelection(cell);
        }
        
        private bool IsSelectable(ClanWarsCellData cell)
        {
            if(cell.status == CellStatus.Win && !cell.hasDefender)
            {
                return false;
            }
            return true;
        }
        
        private bool OpensFog(CellStatus status)
        {
            // Only Win opens fog. Fight, Lose and Available put fog on neighbours instead.
            return status == CellStatus.Win;
        }
        
        private readonly Dictionary<Coord, FogOfWar> _fogByCoord = new Dictionary<Coord, FogOfWar>();
        
        private void OnFogHidden(FogOfWar fog)
        {
            // After the hide finishes, the fog object is dropped and destroyed. Its coord stays in
            // _openedFog, so ShowFog will not create a new fog there.
            _fogByCoord.Remove(fog.coord);
            fog.hideComplete -= OnFogHidden;
            fog.Remove();
        }
        
        /// <summary>
        /// A new fog is placed at its hex position and starts hidden. Callers that only open fog
        /// pass false, so no fog is created just to be opened.
        /// </summary>
        private FogOfWar GetFog(Coord coord, bool createIfNotFound = true)
        {
            FogOfWar result;
            if(!_fogByCoord.TryGetValue(coord, out result))
            {
                if(createIfNotFound)
                {
                    result = UIElement.CreateNGUI<FogOfWar>(FOG_PREFAB, _transform);
                    result.Init(coord);
                    
                    result.transform.localPosition = HexagonUtils.ToVec3(coord, this);
                    result.hideComplete += OnFogHidden;
                    result.hidden = true;
                    
                    _fogByCoord.Add(coord, result);
                }
            }
            return result;
        }        
        
        private void HideFog(List<Coord> coords, bool instant)
        {
            for(int i = 0; i < coords.Count; ++i)
            {
                Coord coord = coords[i];
                
                // Skip coords which are out of range
                if(!_walker.GetMatrix().IsValid(coord))
                {
                    continue;
                }

                // The coord is marked opened before the fog lookup, so a coord that has no fog yet
                // is still kept clear of later ShowFog calls.
                _openedFog[coord] = true;
                
                FogOfWar fog = GetFog(coord, false);
                
                if(fog == null)
                {
                    continue;
                }
                
                fog.SetOpened(true, instant);
            }
        }
        
        private bool UpdateFog(ClanWarsCellData cell, bool instant)
        {
            // A status equal to the enum's zero value leaves fog untouched and counts as success.
            if(cell.status == 0)
            {
                return true;
            }
            
            Coord coord = cell.ToCoord();
            
            FogOfWar cellFog = GetFog(coord, false);
            if(cellFog != null)
            {
                cellFog.SetOpened(true, instant);
            }
            // The walker has to point at this cell before neighbourCoords is read.
            _walker.SetCurrentCoord(cell.ToCoord());
            
            List<Coord> neighbours = _walker.neighbourCoords;
            
            // For example, a cell turning Win opens all six valid neighbours, while a cell turning
            // Fight puts fog on any of them that no Win cell has opened.
            if(OpensFog(cell.status))
            {
                HideFog(neighbours, instant);
            }
            else
            {
                ShowFog(neighbours, instant);
            }

            return true;
        }
        
        /// <summary>
        /// Raised while a push's Execute runs, which lets OnHandlePush see exactly which cells that
        /// push changed.
        /// </summary>
        private void OnCellUpdated(ClanWarsCellData cell)
        {
            // Adding cell to the list on updated cells, it will be updated on selection.
            _updatedCells.Add(cell);
        }

        private void OnHandlePush(HandleAttackerPushAction action)
        {
            // push is handled on activation
            if(!gameObject.activeInHierarchy)
            {
                return;
            }
            
            
            // The push was already executed, for example by an earlier call. If nothing is
            // animating, OnAnimationComplete marks it Done now; otherwise the running animation's
            // completion does it.
            if(action.executed)
            {
                // call onComplete for NOP action 
                if(_currentAnimation == null)
                {
                    OnAnimationComplete();
                }
                return;
            }
            
            // Only one push animates at a time. A later push waits until OnAnimationComplete
            // fetches it through CheckPendingPushes.
            if(_currentAnimation != null)
            {
                return;
            }
                        
            // Emptied first so only the cells changed by this Execute are collected.
            _updatedCells.Clear();
            action.Execute();
            
            if(!action.success)
            {
                // A failed push only resets the animation state and unlocks touch through
                // OnAnimationComplete.
                TerminateCurrentAnimation();
                return;
            }
            
            if(_updatedCells.Count == 0)
            {
                // Non-visual push, applying data without animation.
                action.Done();
                return;
            }

            List<GameAction> animations = new List<GameAction>();
            foreach(ClanWarsCellData currentCell in _updatedCells)
            {
                CellGui cellView = null;
                _cellsGuiByCoord.TryGetValue(currentCell.ToCoord(), out cellView);
                if(cellView != null)
                {
                    Zenmetor.UIAnimation.UIAnimation animation = null;
                    // A visible cell flips to its new status and updates fog at once. A hidden
                    // cell scales in after a delay that grows with its distance from the fight.
                    if(cellView.shown)
                    {
                        animation = cellView.UpdateView(false);
                        UpdateFog(currentCell, false);
                    }
                    else
                    {
                        Coord distance = cellView.coord - action.fightCoord;
                        Vector2 coordDiff = new Vector2(distance.col, distance.row);
                        // Example: an offset of col 3, row 4 from fightCoord gives a magnitude of
                        // 5, so the delay is 5 × appearanceAnimationSeconds.
                        float appearanceDelay = coordDiff.magnitude * Fields.GuiFieldHexMetrics.appearanceAnimationSeconds;
                        
                        // Fog has to be updated after hiding event but before new cell showing
                        // Example:
                        //		 *  *  *
                        //		  1  2  *
                        //		 * 12  * 
                        //
                        // Cell 1 opens fog on 2, while 2 opens fog on 12
                        // If fog on 12 is hidden after 2 is shown, whole animation looks bad
                        
                        ClanWarsCellData cell = currentCell;
						// Clearing onAfterStart drops fog callbacks left by earlier pushes, so
						// only this cell's fog update runs when the delayed scale-up actually
						// starts.
						cellView.scaleUpAnimation.onAfterStart = null;
                        cellView.scaleUpAnimation.onAfterStart += () => UpdateFog(cell, false);

                        animation = cellView.ShowWithDelay(appearanceDelay);
                    }
                    
                    if(animation != null)
                    {
                        animations.Add(new PlayUIAnimationAction(animation));
                    }
                }
            }
            
            if(animations.Count > 0)
            {
                if(_currentAnimation != null) { TerminateCurrentAnimation(); }
                
                // All cell animations run together. touchLocked blocks input until the accord
                // completes and OnAnimationComplete runs.
                _currentAnimation = new ActionAccord(animations);
                _currentAnimation.Complete += (_) => OnAnimationComplete();
                _currentAnimation.Start();
                
                touchLocked = true;
            }
            else
            {
                // No view produced an animation, so the push is finished at once.
                OnAnimationComplete();
            }
        }
        
        private void ShowFog(List<Coord> coords, bool instant)
        {
            for(int i = 0; i < coords.Count; ++i)
            {
                Coord coord = coords[i];

                // Skip coords which are out of range
                if(!_walker.GetMatrix().IsValid(coord) || IsFogOpened(coord))
                {
                    continue;
                }
                
                // The fog is created on demand, so at this point fog is never null.
                FogOfWar fog = GetFog(coord, true);
                fog.EnableFog(instant);
            }
        }
        
        private bool IsFogOpened(Coord coord)
        {
            bool opened;
            // A coord with no entry reads as false, meaning not opened.
            _openedFog.TryGetValue(coord, out opened);
            return opened;
        }
        
        private void TerminateCurrentAnimation()
        {
            if(_currentAnimation != null)
            {
                _currentAnimation.TerminateIfRunning();
                _currentAnimation = null;
            }
            // Runs even when nothing was playing, so terminating also unlocks touch and moves
            // pending pushes along.
            OnAnimationComplete();
        }
        
        private void OnAnimationComplete()
        {
            // This should be executed to make sure that actions sequences 
            // does not get completed (onComplete handler invoked) twice.
            if(_currentAnimation != null)
            {
                _currentAnimation = null;
            }

            HandleAttackerPushAction push = Env.clan.warRules.lastUnhandledPush;
            // An executed push is finished and the next push starts only if it has not run yet. A
            // pending push that has not been executed is handed to OnHandlePush instead.
            if((push != null) && push.executed)
            {
                push.Done();

                HandleAttackerPushAction nextPush = Env.clan.warRules.lastUnhandledPush;
                if(nextPush != null && !nextPush.executed)
                {
                    CheckPendingPushes();
                }
            }
            else if(push != null)
            {
                CheckPendingPushes();
            }
            
            touchLocked = false;
        }
        
        private void UpdateCellStatuses()
        {
            // The bridges cache is reset before the redraw so every view reads the bridge state
            // again.
            Env.clan.warRules.ResetBridgesCache();
            foreach (KeyValuePair<Coord, CellGui> cellGuiEntry in _cellsGuiByCoord) {
                cellGuiEntry.Value.UpdateView(true);
            }
        }
    }
}
