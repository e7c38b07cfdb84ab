/*
 * Clan wars base management page: it shows the clan's defender field with one info plate per
 * member and, in edit mode, lets the player place, move, expand, swap and free defenders on cells.
 * Awake subscribes to item-equipped messages, clan base state updates and defender updates, and
 * OnDestroy removes those subscriptions. Restart rebuilds the field through the base class and a
 * DefenderFieldController; if a field item is equipped while the page is hidden, the restart waits
 * until the next OnEnable. Cell taps and plate taps both go through SelectMemberInfo, which keeps
 * the previous and current plate, and ProcessChangeField acts on a plate-then-cell or a
 * cell-then-cell pair. Tapping edit requests the base management lock, tapping again applies the
 * setup, discard reverts it, and view mode changes are broadcast as ClanWarsBaseManagementMessage.
 */
using System.Collections;
using System.Collections.Generic;
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    public class ClanBaseManagementPageContent
        : ClanWarFieldPageContent
        , Message.ISubscriber
        , MessageItemEquipped.ISubscriber
    {
        #region public serialized fields

        public GameObject       editButton;
        public GameObject       discardButton;
        public GameObject       editModeButtons;
        public UIGrid           editModeButtonsGrid;
        public LabelLocalization editButtonLabel;

        public UIAnimationAutoPlay  editLockedHintAnimation;
        public LabelLocalization    editLockedHintLabel;

        public UIGrid           trapsGrid;

        public GameObject       bridgesCounterRoot;
        public LabelLocalization    bridgesLeft;
        public LabelLocalization    bridgesTotal;

        #endregion
        #region private fields

        /// <summary>
        /// Found on the first Restart as the first DefenderFieldController among the children,
        /// inactive ones included. The cell selection validator is installed at that moment only.
        /// </summary>
        private DefenderFieldController         _defenderController  = null;

        /// <summary>
        /// The plate that was current before the latest selection change. When only one cell is
        /// picked, ProcessChangeField uses it as the defender to place.
        /// </summary>
        private ClanWarsMemberInfo              _prevMemberInfo      = null;
        private ClanWarsMemberInfo              _currentMemberInfo   = null;
        /// <summary>
        /// The plate picked from the list while this player holds the lock. OnSelectedCellChanged
        /// falls back to it when no cell is selected, and IsCellSelectable lets it target an empty
        /// cell. It is cleared after every selection change.
        /// </summary>
        private ClanWarsMemberInfo              _currentSelectedInfo = null;

        /// <summary>
        /// Set when a field item is equipped while the page is inactive; OnEnable then restarts
        /// once and clears it.
        /// </summary>
        private bool                            _restartOnEnable     = false;

        public enum ViewMode
        {
            ViewMembers,
            EditMembers
        }

        private ViewMode _viewMode = ViewMode.ViewMembers;

        #endregion
        #region unity overrides

        protected override void OnEnable()
        {
            // Nothing is set up while screens are being preloaded, and the pending restart flag is
            // left untouched.
            if(ScreensManager.IsPreloadingUI)
            {
                return;
            }

            StartCoroutine(FixLayers());
            SetStartViewMode();

            ResetSelection();

            UpdateBridgesCounter();
            base.OnEnable();

            if(_restartOnEnable)
            {
                // The pending restart runs after base.OnEnable and after the view mode, selection
                // and bridges counter have been refreshed.
                Restart();

                _restartOnEnable = false;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            GameMessenger.Get<MessageItemEquipped>().Subscribe(this);

            Env.clan.clanBaseStateUpdated += Restart;

            _defenderRules.defenderUpdated.AddListener(OnDefenderUpdated);
        }

        protected override void Start()
        {
            base.Start();

            StartCoroutine(FixLayers());

            UpdateEditUI(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Env.clan.clanBaseStateUpdated -= Restart;

            _defenderRules.defenderUpdated.RemoveListener(OnDefenderUpdated);

            GameMessenger.UnsubscribeFromAll(this);
        }

        public override void OnClanPlayerChanged(string playerId)
        {
            base.OnClanPlayerChanged(playerId);

            var coords = Env.clan.defenderRules.GetCoordsOfDefender(playerId);
            if(coords != null)
            {
                for(var i = 0; i < coords.Count; i++)
                {
                    _visual.UpdateCellAtCoord(coords[i]);
                }
            }
            if(playerId == Env.clan.rules.GetCurrentMember().player_info.playerId)
            {
                SetStartViewMode();
            }
        }

        [ContextMenu("Restart")]
        protected override void Restart()
        {
            if(!Env.clan.rules.IsInClan())
            {
                return;
            }

            if(_defenderController == null)
            {
                // Throws if no DefenderFieldController exists among the children.
                _defenderController = gameObject.GetComponentsInChildren<DefenderFieldController>(true)[0];
                _defenderController.SetSelectableValidator(IsCellSelectable);
            }

            // The bridges cache is reset before the field is rebuilt, so the UpdateBridgesCounter
            // call at the end counts from fresh data.
            _defenderRules.ResetBridgesCache();

            base.Restart();

            GenerateDefenderField();

            UpdateBridgesCounter();
        }

        #endregion
        #region view callbacks

        protected override void OnSelectedCellChanged(CellGui prev, CellGui current)
        {
            base.OnSelectedCellChanged(prev, current);

            // A null current cell means deselection. In that case the plate picked from the list,
            // if any, becomes the selection.
            var cellGuiMemberInfo = current != null ? GetMemberInfoByCoord(current.coord) : _currentSelectedInfo;
            SelectMemberInfo(cellGuiMemberInfo);

            _currentSelectedInfo = null;

            // The list scrolls to the plate only when a cell is picked with nothing selected
            // before it.
            if(prev == null && cellGuiMemberInfo != null)
            {
                ScrollToMemberInfoPlate(cellGuiMemberInfo.transform);
            }

            // The traps panel shows the assigned defender's trap levels. It is hidden only when
            // there is no cell or the cell has no defender; if the member lookup fails, neither
            // message is sent.
            if(current != null && current.defenderAssigned)
            {
                var defenderId = _defenderRules.GetDefender(current.coord);
                var clanWarsMember = Env.clan.rules.GetMember(defenderId);
                if(clanWarsMember != null)
                {
                    GameMessenger.Get<ShowTrapsPanelMessage>().SendShow(clanWarsMember.trapLevels, new HashSet<string>());
                }
            }
            else
            {
                GameMessenger.Get<ShowTrapsPanelMessage>().SendHide();
            }

            // Field edits depend on the rules' edit state, not on the local _viewMode.
            if(_defenderRules.IsBaseInEditMode())
            {
                ProcessChangeField(prev, current);
            }
        }

        protected override void OnSelectMemberInfoPlate(ClanWarsMemberInfo info)
        {
            CellGui cg = null;
            if(info != null)
            {
                // Scrolls to the centre cell of every cell this member occupies. A member with no
                // cells leaves cg null and causes no scroll.
                var cellsWithMember = _defenderRules.GetCoordsOfDefender(info.state.player_info.playerId);
                if(cellsWithMember.Count > 0)
                {
                    // Coordinate of the center of the defender
                    var coordinate = ClanMapUtils.GetCenterCoord(cellsWithMember);
                    cg = _visual.GetCellGuiByCoord(coordinate);
                }
            }

            if(cg != null)
            {
                _visual.ScrollTo(cg.transform, null);
            }

            // Only the player holding the management lock gets the cell and plate selected.
            // _currentSelectedInfo is set first so that a null cell selection still resolves to
            // this plate.
            if(_warRules.GetDefenderRules().IsManagementLockedBy(Env.clan.rules.GetCurrentMember().player_info.playerId))
            {
                _currentSelectedInfo = info;
                _visual.Select(cg);
                SelectMemberInfo(info);
            }
        }

        protected void OnDefenderUpdated(DefenderUpdatedEvent ev)
        {
            // The member's plate is redrawn in place when it exists; otherwise the whole list is
            // rebuilt. The bridges counter is updated either way.
            if(!string.IsNullOrEmpty(ev.defenderId))
            {
                // Try to update plate directly
                ClanWarsMemberInfo memberInfo;
                _memberInfoByPlayerId.TryGetValue(ev.defenderId, out memberInfo);
                if(memberInfo != null)
                {
                    memberInfo.UpdateView();
                }
                else
                {
                    // Update list if we can not find it (because it should be already in the list)
                    UpdateClanMembersList();
                }
            }

            UpdateBridgesCounter();
        }

        public void OnDiscardClicked()
        {
            // After the rules discard the setup, the page returns to view mode and the list is
            // rebuilt.
            Env.clan.defenderRules.DiscardClanBaseSetup(() =>
                {
                    SetViewMode(ViewMode.ViewMembers, true);
                    UpdateClanMembersList();
                });
        }

        public void OnEditFieldTapped()
        {
            // While another player holds the local lock, the tap only shows who holds it.
            if(_defenderRules.IsBaseLocalLocked())
            {
                UpdateAndPlayLockedHint();
            }
            else
            {
                var inEditMode = _defenderRules.IsBaseInEditMode();
                if(inEditMode)
                {
                    // In edit mode the tap applies the setup and then leaves edit mode.
                    Env.clan.defenderRules.ApplyClanBaseSetup(() =>
                    {
                        ResetSelection();
                        SetViewMode(ViewMode.ViewMembers, true);
                        UpdateClanMembersList();
                    });
                }
                else
                {
                    _defenderRules.LockBaseManagement(
                        () =>
                        {
                            // The lock request can end without edit mode, for example when another
                            // player holds the lock, so the state is checked again in the callback
                            // before switching modes.
                            if(!_defenderRules.IsBaseInEditMode())
                            {
                                UpdateAndPlayLockedHint();
                            }
                            else
                            {
                                SetViewMode(ViewMode.EditMembers, true);
                                ResetSelection();
                            }
                            
                            UpdateClanMembersList();
                        });
                }
            }
        }

        public void OnItemEquipped(string itemId)
        {
            // Only ClanWarFieldRef items trigger a restart; a null lookup result fails the `is`
            // check.
            var entity = Env.play.reference.Find<EntityRef>(itemId);
            if(entity is ClanWarFieldRef)
            {
                if(gameObject.activeInHierarchy)
                {
                    Restart();
                }
                else
                {
                    _restartOnEnable = true;
                }
            }
        }

        #endregion
        #region private methods

        /// <summary>
        /// Hides the edit buttons for one frame, moves them to the "Overlay" layer, then shows them
        /// again. It runs from both Start and OnEnable.
        /// </summary>
        private IEnumerator FixLayers()
        {
            editModeButtons.gameObject.SetActive(false);
            yield return null;
            NGUITools.SetLayer(editModeButtons, LayerMask.NameToLayer("Overlay"));
            editModeButtons.gameObject.SetActive(true);
        }

        /// <summary>
        /// Deselects every plate, clears the three selection references and resets the controller's
        /// cell selection.
        /// </summary>
        private void ResetSelection()
        {
            foreach (var memberInfo in _memberInfoByPlayerId)
            {
                if(memberInfo.Value != null)
                {
                    SelectMemberInfoPlate(memberInfo.Value, false);
                }
            }

            _prevMemberInfo      = null;
            _currentMemberInfo   = null;
            _currentSelectedInfo = null;
            if(_defenderController != null)
            {
                _defenderController.ResetSelection();
            }
        }

        private ClanWarsMemberInfo GetMemberInfoByCoord(Coord coord)
        {
            var defenderId = _defenderRules.GetDefender(coord);
            return GetMemberInfoByPlayerId(defenderId);
        }
        private ClanWarsMemberInfo GetMemberInfoByPlayerId(string defenderId)
        {
            ClanWarsMemberInfo memberInfo = null;
            if(!string.IsNullOrEmpty(defenderId))
            {
                _memberInfoByPlayerId.TryGetValue(defenderId, out memberInfo);
            }
            return memberInfo;
        }

        /// <summary>
        /// The arguments are the previous and the current selected cell. For two cells, the checks
        /// run in a fixed order: expand, move into an empty cell, free the cell when both taps hit
        /// the same defender, then swap. Selection is reset even if no action applied.
        /// </summary>
        private void ProcessChangeField(CellGui firstCellGui, CellGui secondCellGui)
        {
            if(firstCellGui == null && secondCellGui == null)
            {
                return;
            }

            // Two cells players selection
            if(firstCellGui != null && secondCellGui != null)
            {
                var firstDefenderId  = _defenderRules.GetDefender(firstCellGui.coord);
                var secondDefenderId = _defenderRules.GetDefender(secondCellGui.coord);

                var hasFirstDefender  = !string.IsNullOrEmpty(firstDefenderId);
                var hasSecondDefender = !string.IsNullOrEmpty(secondDefenderId);

                if(_defenderRules.CanExpandDefender(firstCellGui.coord, secondCellGui.coord))
                {
                    _defenderRules.ExpandDefender(firstCellGui.coord, secondCellGui.coord);

                    firstCellGui.UpdateView(true);
                    secondCellGui.UpdateView(true);
                }
                else if(hasFirstDefender && !hasSecondDefender && _defenderRules.CanMoveDefender(firstCellGui.coord, secondCellGui.coord))
                {
                    _defenderRules.MoveDefender(firstCellGui.coord, secondCellGui.coord);

                    firstCellGui.UpdateView(true);
                    secondCellGui.UpdateView(true);
                }
                else if(hasFirstDefender && hasSecondDefender && firstDefenderId == secondDefenderId && _defenderRules.CanRemoveDefender(firstCellGui.coord))
                {
                    _defenderRules.FreeCell(firstCellGui.coord);

                    firstCellGui.UpdateView(true);
                }
                else if(_defenderRules.CanSwapDefenders(firstCellGui.coord, secondCellGui.coord))
                {
                    _defenderRules.SwapDefenders(firstCellGui.coord, secondCellGui.coord);

                    firstCellGui.UpdateView(true);
                    secondCellGui.UpdateView(true);
                }

                ResetSelection();
            }
            else
            {
                // One cell: the plate that was current before the tap is paired with the tapped
                // cell. For example, selecting player A's plate and then tapping an empty cell
                // calls SelectMemberInfo(null), which moves A into _prevMemberInfo, and A is then
                // assigned here.
                CellGui cellGui = null;
                ClanWarsMemberInfo memberInfo = null;

                cellGui = secondCellGui;
                memberInfo = _prevMemberInfo;

                if (memberInfo == null || cellGui == null)
                {
                    return;
                }

                var defenderId         = memberInfo.state.player_info.playerId;
                var defenderCellDataId = _defenderRules.GetDefender(cellGui.coord);

                var memberCoordinate = _defenderRules.GetCoordOfDefender(defenderId);
                // A defender is assigned only if it has no coordinate on the field yet and the
                // target cell is empty.
                if (memberCoordinate == null && !defenderId.Equals(defenderCellDataId) && string.IsNullOrEmpty(defenderCellDataId))
                {
                    // Set member to an other cell
                    _defenderRules.AssignNewDefender(cellGui.coord, defenderId);
                    cellGui.UpdateView(true);
                    memberInfo.UpdateView();

                    var memberInfoToUpdate = GetMemberInfoByPlayerId(defenderCellDataId);
                    if(memberInfoToUpdate != null)
                    {
                        memberInfoToUpdate.UpdateView();
                    }

                    ResetSelection();
                }
            }
        }

        /// <summary>
        /// Picking a different plate shifts the current plate into _prevMemberInfo and highlights
        /// the new one. Picking the current plate again clears all selection.
        /// </summary>
        private void SelectMemberInfo(ClanWarsMemberInfo info)
        {
            if(_currentMemberInfo != info)
            {
                _prevMemberInfo = _currentMemberInfo;
                if(_currentMemberInfo != null)
                {
                    SelectMemberInfoPlate(_currentMemberInfo, false);
                }

                _currentMemberInfo = info;
                if(_currentMemberInfo != null)
                {
                    SelectMemberInfoPlate(_currentMemberInfo, true);
                }
            }
            else if(_currentMemberInfo != null)
            {
                ResetSelection();
            }
        }

        private void SelectMemberInfoPlate(ClanWarsMemberInfo memberInfo, bool select)
        {
            if(memberInfo == null)
            {
                return;
            }

            memberInfo.Select(select);
        }

        private bool CanSwapDefenders(ClanWarsCellData first, ClanWarsCellData second)
        {
            return first != null && second != null && (first.hasDefender || second.hasDefender);
        }

        private void GenerateDefenderField()
        {
            var defenderRules = _warRules.GetDefenderRules();

            // Cells are added row by row, and the rules indexer takes the row before the column.
            // The grid is built and centred only after every cell has been added.
            for(var y = 0; y < defenderRules.fieldRef.height; ++y)
            {
                for(var x = 0; x < defenderRules.fieldRef.width; ++x)
                {
                    var cellRef = defenderRules[y, x];
                    _defenderController.AddToField(cellRef);
                }
            }

            _defenderController.CreateGrid();
            _defenderController.Center();
        }

        private void UpdateAndPlayLockedHint()
        {
            var localLockerId = Env.clan.rules.GetClanState().baseLockerPlayerId;
            var memberState = Env.clan.rules.GetMember(localLockerId);
            // Falls back to the raw player id when the locker is not found among the members.
            var localLockerName = memberState == null ? localLockerId : memberState.player_info.nickName;
            editLockedHintLabel.nonLocalizedText = Strings.GetStringFormat("LID_EDIT_CLAN_BASE_LOCKED_BY",localLockerName);
            editLockedHintAnimation.Play();
        }

        private void SetStartViewMode()
        {
            var mode = _viewMode;
            var state = _defenderRules.IsBaseInEditMode();
            // The mode changes only when the local view mode disagrees with the rules' edit state.
            // UpdateEditUI is called directly as well because SetViewMode returns early when the
            // mode is unchanged.
            if(_isInEditMode != state)
            {
                mode =  state ? ViewMode.EditMembers : ViewMode.ViewMembers;
            }

            SetViewMode(mode, false);
            UpdateEditUI(false);

            GameMessenger.Get<ClanWarsBaseManagementMessage>().Send(
                ClanWarsBaseManagementMessage.Type.ViewModeChanged,
                new Dictionary<string, object>
                {
                    { "mode", _viewMode },
                    { "instant", null }
                });
        }

        private void UpdateEditUI(bool animated)
        {
            var currentMember = Env.clan.rules.GetCurrentMember();
            // The edit button shows in edit mode or when the current member may edit the base. In
            // edit mode the discard button shows and the edit label reads as finish.
            var show = _isInEditMode || Env.clan.rules.ICanEditClanWarBase(currentMember);
            editButton.SetActive(show);
            var hasDiscardButton = false;
            if(show)
            {
                hasDiscardButton = _isInEditMode;
                editButtonLabel.nonLocalizedText = hasDiscardButton ? Strings.GetString("LID_FINISH_EDIT_CLAN_BASE") : Strings.GetString("LID_EDIT_CLAN_BASE");
            }
            discardButton.SetActive(hasDiscardButton);

            editModeButtonsGrid.Reposition();

            var cellGui = _visual.selectedCell;
            // Replays a deselect and then a reselect of the current cell so that the traps panel,
            // the plate selection and the edit handling refresh for the new mode.
            OnSelectedCellChanged(cellGui, null);
            OnSelectedCellChanged(null, cellGui);
        }

        private void SetViewMode(ViewMode mode, bool animated)
        {
            if(_viewMode == mode)
            {
                return;
            }
            _viewMode = mode;

            UpdateEditUI(animated);

            GameMessenger.Get<ClanWarsBaseManagementMessage>().Send(ClanWarsBaseManagementMessage.Type.ViewModeChanged, "mode", _viewMode);
        }

        void UpdateBridgesCounter()
        {
            var total = Env.clan.rules.GetClanMaxBridgesCount();
            var onMap = _defenderRules.CalculateBridgesOnMap();
            // For example, a limit of 5 bridges with 3 on the map shows "2".
            var left = total - onMap;

            bridgesLeft.nonLocalizedText  = left.ToString();
            bridgesTotal.nonLocalizedText = Strings.GetStringFormat("LID_TOTAL_BRIDGES_FORMAT", total);
        }

        bool IsCellSelectable(CellGui cellGui)
        {
            // In edit mode, an empty cell cannot be the first pick unless a plate was chosen from
            // the list.
            if(_isInEditMode && _defenderController.selectedCell == null && _currentSelectedInfo == null && cellGui != null && string.IsNullOrEmpty(_defenderRules.GetDefender(cellGui.coord)))
            {
                return false;
            }

            // Outside edit mode, only cells that have a defender are selectable.
            if(!_isInEditMode && cellGui != null && !_defenderRules.HasDefender(cellGui.coord))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reflects the local view mode, which can differ from _defenderRules.IsBaseInEditMode
        /// until SetStartViewMode syncs them.
        /// </summary>
        private bool _isInEditMode
        {
            get
            {
                return _viewMode == ViewMode.EditMembers;
            }
        }

        private ClientClanWarsDefenderRules _defenderRules
        {
            get
            {
                return Env.clan.defenderRules;
            }
        }

        #endregion
    }
}
