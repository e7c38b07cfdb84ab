/*
 * Plays back a recorded clan-war replay as a timed sequence in which each fight log is one step.
 * Each step is drawn on the hex field, shown with its attacker, defender and traps, resolved as a
 * win or a loss, and then cleared. SetState dispatches to one handler per state, and each handler
 * arms the shared _eggTimer to call SetState again; Update ticks that timer every frame. The VCR
 * buttons and the slider only set _controls or _gotoStep, and the pause handlers and SetState act
 * on those values. Trap levels and newly deactivated traps are precomputed per step into static
 * lists when ReplayData is assigned, and those lists are cleared on destroy.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.ClanWars;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CktvScreen : ModalDialogContent
    {
        #region Constants, constructor
        /// <summary>
        /// Sentinel meaning no slider jump is pending in _gotoStep; -1 &lt;&lt; 31 equals
        /// int.MinValue, which no step index can reach.
        /// </summary>
        const int INVALID = -1 << 31;

        /// <summary>
        /// States of the playback loop. SetState runs the handler for the requested state and then
        /// stores that state in _fromState. OnSliderChanged relies on the declared order, because
        /// it compares states with &lt;= Start.
        /// </summary>
        enum CktvState
        {
            Loading,
            Start,
            MapFillPrev,
            PlayerFill,
            Pause1,
            Fight,
            Lose,
            Win,
            WinScreen,
            FightCleanup,
            Pause2,
        }

        /// <summary>
        /// Per-step map from trap id to trap level, filled by PreprocessTrapsLogs in fight-log
        /// order, so index i belongs to ReplayData.fightLogs[i]. The list is static, so all
        /// instances share it, and it is cleared on destroy.
        /// </summary>
        private static readonly List<Dictionary<String, int>> _trapsLevels = new List<Dictionary<string, int>>();
        /// <summary>
        /// Per-step set of trap ids deactivated for the first time at that fight's coord; traps
        /// already deactivated by an earlier fight at the same coord are left out.
        /// </summary>
        private static readonly List<HashSet<String>> _deactivatedTraps = new List<HashSet<string>>();
        /// <summary>
        /// Working state for PreprocessTrapsLogs only: every trap id deactivated so far at each
        /// coord, used to drop repeats from later steps.
        /// </summary>
        private static readonly Dictionary<Coord, HashSet<String>> _perCoordDeactivation 
            = new Dictionary<Coord, HashSet<string>>(100);
        /// <summary>
        /// OpenFogAt iterates this list when a log has no fogOpenedThisTurn list; because it is
        /// shared, nothing may add to it.
        /// </summary>
        private static readonly List<Coord> _emptyCoordList = new List<Coord>(); 


#pragma warning disable 0108, 0114
        public CktvHeader header;
        public CktvTopPanel topPanel;
        public CktvWinScreen winScreen;
        public TrapsPanel trapsPanel;
        public CktvFooter footer;
        public CktvPlayerProfile leftPlayer;
        public CktvPlayerProfile rightPlayer;
        public CktvFieldController fieldController;
#pragma warning restore 0108, 0114
        private CktvReplayData _replay;
        /// <summary>
        /// Last state entered. Handlers compare it with their own state to tell a first entry from
        /// a repeat entry of a polling loop, and the FightCleanup case uses it to choose the next
        /// state.
        /// </summary>
        private CktvState _fromState;
        /// <summary>
        /// Highest step index reached plus one. The _currentStep setter keeps it current, and
        /// OnDestroy reports it as a watched fraction.
        /// </summary>
        private int _maxWatchedStep;
        /// <summary>
        /// Number of fight logs; valid step indices run from 0 to _totalSteps - 1.
        /// </summary>
        private int _totalSteps;


        /// <summary>
        /// Angular speed of the blink sine in Update; at 3.14 one full pulse takes about 2π/3.14 ≈
        /// 2 seconds.
        /// </summary>
        [Range(0.1f, 10)]
        public float blinkTimeScale = 3.14f;
        /// <summary>
        /// Update lerps the blinking hex's scale between blinkMinScale and blinkmaxScale, reaching
        /// them at the bottom and top of each pulse.
        /// </summary>
        [Range(0.5f, 1.5f)]
        public float blinkMinScale = 0.95f;
        [Range(0.5f, 1.5f)]
        public float blinkmaxScale = 1.05f;

        /// <summary>
        /// Step chosen with the slider but not yet shown. SetState applies it on its next call and
        /// then resets it to INVALID.
        /// </summary>
        private int _gotoStep = INVALID;

        /// <summary>
        /// True while RefreshSlider writes the slider itself, and from a ReplayData assignment
        /// until RefreshSlider ends, so OnSliderChanged ignores those updates.
        /// </summary>
        private bool _sliderLocked;

        private float _blinkTime;

        /// <summary>
        /// Holds the single pending delayed transition that drives every state after Loading.
        /// SetState refuses to run while it reports isRunning.
        /// </summary>
        private CktvUtil.EggTimer _eggTimer;
        private ClanWarBattleLogEntry _logEntry;
        #endregion

        /// <summary>
        ///     Entry point
        /// </summary>
        internal void InitCktv(CktvReplayData replayData, ClanWarBattleLogEntry logEntry)
        {
            // _logEntry must be set before ReplayData, because the ReplayData setter reads
            // _logEntry.timeSlot.start for the footer time.
            _logEntry = logEntry;
            header.SetDateTime(logEntry.timeSlot.start, logEntry.timeSlot.end);
            ReplayData = replayData;

            Init();
        }

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }


        #region State machine
		
        /// <summary>
        /// Dispatches to the handler that performs the transition into toState. Each handler arms
        /// _eggTimer to call SetState again, so the machine advances one state per timer expiry.
        /// </summary>
        void SetState(CktvState toState)
        {
            // A transition requested while a countdown is pending is dropped and logged with both
            // states, rather than starting a second chain of callbacks.
            if (_eggTimer.isRunning)
            {
                CktvLogger.Instance.Error(String.Format(" .... running {0} --> {1}", _fromState, toState));
                return;
            }
            // A pending slider jump overrides toState. The step is set directly, playback pauses,
            // and after 0.25 s the field is cleared and redrawn from MapFillPrev at the new step.
            // _fromState is set by hand because the early return skips the assignment at the end.
            if (_gotoStep != INVALID && _gotoStep != _currentStep)
            {
                _currentStep = _gotoStep;
                _gotoStep = INVALID;
                _controls = CktvControls.Pause;
                _fromState = CktvState.FightCleanup;
                _eggTimer.Setup(.25f, FightCleanup_MapFillPrev);
                return;
            }

            // This also clears a jump that targets the step already shown, so it is not retried.
            _gotoStep = INVALID;

            // by default disable animation 
            fieldController.freeOnDragFinish = false;

            switch (toState)
            {
                case CktvState.Loading:
                    Loading_Start();
                    break;
                case CktvState.Start:
                    Start_MapFillPrev();
                    break;
                case CktvState.MapFillPrev:
                    MapFillPrev_PlayerFill();
                    break;
                case CktvState.PlayerFill:
                    PlayerFill_Pause1();
                    break;
                case CktvState.Pause1:
                    Pause_Pause1();
                    break;
                case CktvState.Fight:
                    Pause1_Fight();
                    break;
                case CktvState.Lose:
                    Fight_Lose();
                    break;
                case CktvState.Win:
                    Fight_Win();
                    break;
                case CktvState.WinScreen:
                    WinScreen_FightCleanup();
                    break;
                // After Pause1 or Pause2, where the user moved back or jumped, the same step is
                // redrawn from MapFillPrev. After Lose or WinScreen, the board is cleared and
                // playback waits in Pause2.
                case CktvState.FightCleanup:
                    if (_fromState == CktvState.Pause1 || _fromState == CktvState.Pause2)
                    {
                        FightCleanup_MapFillPrev();
                    }
                    else
                    {
                        FightClenup_Pause2();
                    }
                    break;
                case CktvState.Pause2:
                    Pause_Pause2();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("toState", toState, null);
            }

            // This is recorded after the handler has run, so handlers see the previous state in
            // _fromState while they execute, and their timer callbacks see this one.
            _fromState = toState;
        }
		
        #endregion

        #region State handlers
        /// <summary>
        /// Waits after a finished fight. While paused, it re-enters Pause2 every 0.5 s, which makes
        /// it a polling loop. Play and Forward advance a step, and Back redraws the current step.
        /// </summary>
        void Pause_Pause2()
        {
            if (_fromState == CktvState.Pause2)
            {
                // Only on a repeat entry at the last step is fieldController.freeOnDragFinish
                // turned on; SetState turns it off on every other call.
                fieldController.freeOnDragFinish = (_currentStep == _totalSteps - 1);
            }
	
            switch (_controls)
            {
                case CktvControls.Play:
                {
                    bool changed = BumpCounter();
                    if (changed)
                    {
                        // Moving on directly from a fight waits 2 s; resuming from the Pause2 loop
                        // starts the next step at once.
                        var delay = (_fromState == CktvState.Pause2) ? 0 : 2f;
                        _eggTimer.Setup(delay, () => SetState(CktvState.MapFillPrev));
                    }
                    else if (_fromState != CktvState.Pause2)
                    {
                        _controls = CktvControls.Pause;
                        _eggTimer.Setup(0, () => SetState(CktvState.Pause2));
                    }
                    else
                    {
                        // Play pressed again while stopped at the last step restarts the replay
                        // from step 0.
                        RewindToStart();
                        _eggTimer.Setup(0, () => SetState(CktvState.MapFillPrev));
                    }
                }
                    break;
                case CktvControls.Pause:
                    _eggTimer.Setup(.5f, () => SetState(CktvState.Pause2));
                    break;
                case CktvControls.Forward:
                {
                    // Forward moves a single step: the controls fall back to Pause, and moving
                    // past the last step wraps to step 0.
                    _controls = CktvControls.Pause;
                    bool changed = BumpCounter();
                    if (!changed)
                    {
                        RewindToStart();
                    }
                    _eggTimer.Setup(0, () => SetState(CktvState.MapFillPrev));
                }
                    break;
                case CktvControls.Back:
                    _controls = CktvControls.Pause;
                    // FightCleanup entered from Pause2 redraws the current step from MapFillPrev;
                    // the step index is not changed.
                    _eggTimer.Setup(0, () => SetState(CktvState.FightCleanup));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
	
        /// <summary>
        /// Reached from the FightCleanup case after Lose or WinScreen: it clears the board and
        /// waits 0.25 s before entering Pause2.
        /// </summary>
        void FightClenup_Pause2()
        {
            ClearAll(true);
            _eggTimer.Setup(.25f, () => SetState(CktvState.Pause2));
        }


        /// <summary>
        /// Used both by the FightCleanup case and by slider jumps; it clears everything and redraws
        /// _currentStep after 0.25 s.
        /// </summary>
        void FightCleanup_MapFillPrev()
        {
            ClearAll(true);
            _eggTimer.Setup(.25f, () => SetState(CktvState.MapFillPrev));
        }

        /// <summary>
        /// Shows the result panel with the fight's fourth-currency and trophy winnings, marks the
        /// attacker (right profile) as the winner and clears the defender. After 2 s it moves on to
        /// cleanup and Pause2.
        /// </summary>
        void WinScreen_FightCleanup()
        {
            topPanel.ShowOrHide(false);
            winScreen.ShowOrHide(true, _curLog.fourthCurrencyWon, _curLog.trophiesWon);
            trapsPanel.Hide();
            rightPlayer.SetState(CktvPlayerProfile.PlayerState.Win);
            leftPlayer.ClearAll();
            _eggTimer.Setup(2f, () => SetState(CktvState.FightCleanup));
        }

        /// <summary>
        /// Marks the cell as won, opens the fog revealed this turn and updates the trophy total to
        /// include this step, then waits 2 s before the win screen.
        /// </summary>
        void Fight_Win()
        {
            SetStatusAtCoordNow(_curLog.coord, CellStatus.Win);
            OpenFogAt(_curLog);
            TrophiesCountSoFar(_currentStep);
            _eggTimer.Setup(2f, () => SetState(CktvState.WinScreen));
        }

        /// <summary>
        /// A lost fight skips the win screen; after 2 s the cleanup leads to Pause2.
        /// </summary>
        void Fight_Lose()
        {
            // update map
            SetStatusAtCoordNow(_curLog.coord, CellStatus.Lose);
            _eggTimer.Setup(2f, () => SetState(CktvState.FightCleanup));
        }

        /// <summary>
        /// Shows the fight at the cell for 1 s, then marks the loser: on a win, the defender (left)
        /// only if a defender exists; on a loss, the attacker (right).
        /// </summary>
        void Pause1_Fight()
        {
            SetStatusAtCoordNow(_curLog.coord, CellStatus.Fight);
            if (_curLog.win)
            {
                _eggTimer.Setup(1f, () =>
                {
                    if (_curLog.defenderState != null)
                    {
                        leftPlayer.SetState(CktvPlayerProfile.PlayerState.Defeat);
                    }
                    SetState(CktvState.Win);
                });
            }
            else
            {
                _eggTimer.Setup(1f, () =>
                {
                    rightPlayer.SetState(CktvPlayerProfile.PlayerState.Defeat);
                    SetState(CktvState.Lose);
                });
            }
        }

        /// <summary>
        /// Waits before the fight. Pause re-enters Pause1 every 0.5 s as a polling loop. Play and
        /// Forward both start the fight, but Forward leaves playback paused afterwards.
        /// </summary>
        void Pause_Pause1()
        {
            switch (_controls)
            {
                case CktvControls.Play:
                    _eggTimer.Setup(0, () => SetState(CktvState.Fight));
                    break;
                case CktvControls.Pause:
                    _eggTimer.Setup(.5f, () => SetState(CktvState.Pause1));
                    break;
                case CktvControls.Forward:
                    _controls = CktvControls.Pause;
                    _eggTimer.Setup(0, () => SetState(CktvState.Fight));
                    break;
                case CktvControls.Back:
                {
                    _controls = CktvControls.Pause;
                    // Back steps to the previous fight; the FightCleanup that follows comes after
                    // Pause1, so it redraws that step from MapFillPrev.
                    bool changed = BumpCounter(true);
                    if (changed)
                    {
                        _eggTimer.Setup(0, () => SetState(CktvState.FightCleanup));
                    }
                    else
                    {
                        // At step 0 on a first entry, when Back was pressed before Pause1 was
                        // reached, it just waits; a Back pressed during the Pause1 loop wraps to
                        // the last step.
                        if (_fromState != CktvState.Pause1)
                        {
                            _eggTimer.Setup(.5f, () => SetState(CktvState.Pause1));
                        }
                        else
                        {
                            FastForwardToEnd();
                            _eggTimer.Setup(0, () => SetState(CktvState.MapFillPrev));
                        }
                    }
                }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Fills the left profile with the defender and shows the traps only when the log has a
        /// defender; the right profile always gets the attacker. The footer clock shows the fight's
        /// end time.
        /// </summary>
        void PlayerFill_Pause1()
        {
            bool hasDefender = _curLog.defenderState != null;

            if (hasDefender)
            {
                leftPlayer.FillMember(_curLog.defenderState);
                ShowTraps();
            }
            rightPlayer.FillMember(_curLog.attackerState);
            footer.SetCurrentTime(_curLog.endTime);
            _eggTimer.Setup(1, () => SetState(CktvState.Pause1));
        }

        /// <summary>
        /// Redraws the board as it stood after the previous step and counts trophies only up to
        /// that step, because this step's result is not shown yet. At step 0, last is -1, so the
        /// count is 0.
        /// </summary>
        void MapFillPrev_PlayerFill()
        {
            RefreshSlider();
            int last = _currentStep - 1;
            TrophiesCountSoFar(last);
            topPanel.ShowOrHide(true);
            fieldController.RestoreCellsAtTurn(last, _curLog.coord);
            _eggTimer.Setup(1, () => SetState(CktvState.PlayerFill));
        }

        void Start_MapFillPrev()
        {
            _eggTimer.Setup(0, () => SetState(CktvState.MapFillPrev));
        }

        /// <summary>
        /// First state, entered directly from Start. BumpCounter moves the step from -1, the value
        /// set by the ReplayData setter, to 0. TurnOff drops anything pending before the 1 s delay
        /// that scrolls to the first fight's cell.
        /// </summary>
        void Loading_Start()
        {
            BumpCounter();
            RefreshSlider();
            fieldController.GenerateReplayField(ReplayData);
            fieldController.gameObject.SetActive(true);
            fieldController.Center();
            topPanel.ShowOrHide(true);
            _eggTimer.TurnOff();
            _eggTimer.Setup(1f, () =>
            {
                // _curLog is null whenever _currentStep lies outside the range of fightLogs.
                if (_curLog != null)
                {
                    fieldController.ScrollTo(_curLog.coord, null);
                }
                SetState(CktvState.Start);
            });
        }
		

        void RewindToStart()
        {
            _currentStep = 0;
        }
        void FastForwardToEnd()
        {
            _currentStep = _totalSteps - 1;
        }

        /// <summary>
        /// Reads the tables built by PreprocessTrapsLogs; it is skipped while the step is still -1.
        /// </summary>
        void ShowTraps()
        {
            if (_currentStep < 0)
            {
                return;
            }

            var levels = _trapsLevels[_currentStep];
            var deactivatedTraps = _deactivatedTraps[_currentStep];
            trapsPanel.Show(levels, deactivatedTraps);
        }

        #endregion

        #region Util methods
        /// <summary>
        /// Sums trophiesWon over fight logs 0 through upTo inclusive and shows the total. For
        /// example, trophies 3, 0, 5 with upTo 1 give 3, and upTo -1 gives 0.
        /// </summary>
        void TrophiesCountSoFar(int upTo)
        {
            int count = 0;
            for (int i = 0; i <= upTo; i++)
            {
                count += ReplayData.fightLogs[i].trophiesWon;
            }
            header.SetCurrentTrophiesCount(count);
        }

        /// <summary>
        /// Updates every coord revealed this turn that has a hex: cells with a defender are shown
        /// as won, others as fight. A null list is treated as empty.
        /// </summary>
        static void OpenFogAt(CktvFightLog log)
        {
            var foggedCoords = log.fogOpenedThisTurn ?? _emptyCoordList;
            foreach (var coord in foggedCoords)
            {
                CktvHexagonVisualController hex;
                CktvFieldController.HexesByCoord.TryGetValue(coord, out hex);
                if (hex != null)
                {
                    hex.SetStatus(hex.cell.hasDefender ? CellStatus.Win : CellStatus.Fight);
                    hex.UpdateStatus();
                }
            }
        }

        /// <summary>
        /// Precomputes, for each fight log, the trap levels and the newly deactivated traps, so
        /// that ShowTraps can index them by step.
        /// </summary>
        void PreprocessTrapsLogs()
        {
            _trapsLevels.Clear();
            _deactivatedTraps.Clear();
            _perCoordDeactivation.Clear();

            var allTrapsDefs = Env.play.reference.GetAll<TrapRef>();
            // Maps a trap slot id to its trap id; Add throws if two trap definitions share a slot.
            var slotIdToTrapId = new Dictionary<int, string>(4);
            foreach (var trap in allTrapsDefs)
            {
                slotIdToTrapId.Add(trap.trapSlotId, (string)trap.id);
            }

            for (int logIndex = 0; logIndex < ReplayData.fightLogs.Count; logIndex++)
            {
                var log = ReplayData.fightLogs[logIndex];
                HashSet<String> deactivationObjectForThisCoord;
                // All fights at the same coord read and update this one set.
                _perCoordDeactivation.TryGetValue(log.coord, out deactivationObjectForThisCoord);
                if (deactivationObjectForThisCoord == null)
                {
                    deactivationObjectForThisCoord = new HashSet<String>();
                    _perCoordDeactivation[log.coord] = deactivationObjectForThisCoord;
                }

                var levels = new Dictionary<String, int>(4);
                var deactivatedTraps = new HashSet<String>();

                // Each key packs a trap slot (second short) and a level (first short); the bool
                // value marks the trap as deactivated in this fight. Slots with no trap definition
                // are skipped.
                foreach (var tuple in log.triggeredTraps)
                {
                    int data = tuple.Key;
                    var trapSlot = BitwiseUtils.GetSecondShort(data);
                    var trapLevel = BitwiseUtils.GetFirstShort(data);
                    if (slotIdToTrapId.ContainsKey(trapSlot))
                    {
                        var trapId = slotIdToTrapId[trapSlot];
                        levels.Add(trapId, trapLevel);
                        if (tuple.Value)
                        {
                            deactivatedTraps.Add(trapId);
                        }
                    }
                }
                _trapsLevels.Add(levels);
                foreach (String trapId in deactivationObjectForThisCoord) // remove intersection
                {
                    deactivatedTraps.Remove(trapId);
                }
                // After the removal, the coord's set gains the new ids. For example, if step 1 at
                // a coord deactivates x and step 4 there reports x and y, step 4 stores only y and
                // the set becomes x, y.
                deactivationObjectForThisCoord.UnionWith(deactivatedTraps);
                _deactivatedTraps.Add(deactivatedTraps);
            }
        }


        /// <summary>
        /// Moves one step forward, or back when asked, clamped to 0.._totalSteps - 1, and reports
        /// whether the step changed. For example, with 5 steps, forward at step 4 stays at 4 and
        /// returns false, which callers use to wrap around or stop.
        /// </summary>
        bool BumpCounter(bool back = false)
        {
            int oldCounterValue = _currentStep;

            _currentStep = Mathf.Clamp(_currentStep + (back ? -1 : 1), 0, _totalSteps - 1);
            return oldCounterValue != _currentStep;
        }

        void RefreshSlider()
        {
            // Locks the slider so that any OnSliderChanged raised by this programmatic update is
            // ignored.
            _sliderLocked = true;
            footer.SetSliderState(_currentStep, _totalSteps, updatePercent: true);
            _sliderLocked = false;
        }

        

        /// <summary>
        /// Resets the players, the traps panel and the win screen. With wipeOut, the left profile
        /// gets the WipeOut state and the top panel is hidden; without it, the top panel is shown.
        /// </summary>
        void ClearAll(bool wipeOut)
        {
            if (wipeOut)
            {
                leftPlayer.SetState(CktvPlayerProfile.PlayerState.WipeOut);
                leftPlayer.SetState(CktvPlayerProfile.PlayerState.WipeOut);
            }
            topPanel.ShowOrHide(!wipeOut);
            leftPlayer.ClearAll();
            rightPlayer.ClearAll();
            trapsPanel.Hide();
            winScreen.ShowOrHide(false, 0, 0);
        }

	

        /// <summary>
        /// Unlike OpenFogAt, this uses the indexer, so a coord with no hex throws
        /// KeyNotFoundException.
        /// </summary>
        static void SetStatusAtCoordNow(Coord coord, CellStatus status)
        {
            var hex = CktvFieldController.HexesByCoord[coord];
            hex.SetStatus(status);
            hex.UpdateStatus();
        }


        #endregion

        #region Unity funcs

        // Update is called once per frame
        void Update()
        {
            // Ticks _eggTimer, which holds the pending state transition.
            _eggTimer.Tick();

            var blinkingHex = fieldController.blinkingHex;
            if (blinkingHex == null)
            {
                return;
            }

            // The hex pulses only while paused in Pause1 or Pause2. The phase (sin(k·t)+1)/2 runs
            // from 0 to 1, so the scale swings between blinkMinScale and blinkmaxScale; for
            // example, k 3.14 and t 0.5 give sin ≈ 1, phase 1 and scale 1.05.
            if (_controls == CktvControls.Pause && (_fromState == CktvState.Pause1 || _fromState == CktvState.Pause2))
            {
                var blinkPhase = (Mathf.Sin(blinkTimeScale*_blinkTime) + 1)/2;
                var blinkScaleCoef = Mathf.Lerp(blinkMinScale, blinkmaxScale, blinkPhase);
                blinkingHex.blinkRoot.localScale = new Vector3(blinkScaleCoef, blinkScaleCoef, 1);
                _blinkTime += Time.smoothDeltaTime;
                if (blinkingHex.cell.status == CellStatus.Lose)
                {
                    blinkingHex.PlayOrStopLoseAnimation(false);
                }
            }
            else
            {
                // Outside the pulse, the time restarts at 0, and the scale is reset to 1 only when
                // it differs noticeably, which avoids a write every frame.
                _blinkTime = 0;
                var ones = new Vector3(1,1,1);
                if ((blinkingHex.blinkRoot.localScale - ones).sqrMagnitude > 0.001f)
                {
                    blinkingHex.blinkRoot.localScale = ones;
                }
            }
        }

        /// <summary>
        /// Creates the timer before OnEnable uses it. The field stays hidden until Loading
        /// generates it, and the chat view stays hidden until OnDestroy.
        /// </summary>
        void Awake()
        {
            _eggTimer = new CktvUtil.EggTimer();
            fieldController.gameObject.SetActive(false);
            if (ScreensManager.Instance.ChatView != null)
            {
                ScreensManager.Instance.ChatView.SetHidden(true);
            }
        }
		

        /// <summary>
        /// Waits one frame, clears the screen and enters Loading, the only state not reached
        /// through the timer.
        /// </summary>
        System.Collections.IEnumerator Start()
        {
            yield return null;
            ClearAll(true);
            SetState(CktvState.Loading);
        }

        /// <summary>
        /// The timer is paused while the object is disabled or the app is paused, and the
        /// CktvActive flag follows whether this screen is enabled.
        /// </summary>
        void OnEnable()
        {
            _eggTimer.UnPause();
            Env.flags.Set(EnvFlags.CktvActive, true);
        }

        void OnDisable()
        {
            _eggTimer.Pause();
            Env.flags.Set(EnvFlags.CktvActive, false);
        }

        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                _eggTimer.Pause();
            }
            else
            {
                _eggTimer.UnPause();
            }

        }

        /// <summary>
        /// The static tables are cleared here because they outlive the instance. The analytics call
        /// reports the watched fraction (for example, 3 of 10 steps gives 0.3) and must come before
        /// ReplayData is cleared, because it reads it.
        /// </summary>
        void OnDestroy()
        {
            _eggTimer.TurnOff();
            _trapsLevels.Clear();
            _deactivatedTraps.Clear();
            _perCoordDeactivation.Clear();
            Resources.UnloadUnusedAssets();
            if (ScreensManager.Instance != null && ScreensManager.Instance.ChatView != null)
            {
                ScreensManager.Instance.ChatView.SetHidden(false);
            }
            Env.gameAnalytics.cktv.AW__TV_CLOSE(_logEntry, ReplayData.clanWarFieldId, _maxWatchedStep*1f/_totalSteps);
            ReplayData = null;
        }

        #endregion

        #region Private stuff

        /// <summary>
        /// Fight log for the current step, or null when the step is -1 or past the last log.
        /// </summary>
        private CktvFightLog _curLog
        {
            get { return _currentStep < 0 || _currentStep >= ReplayData.fightLogs.Count ? null : ReplayData.fightLogs[_currentStep]; }
        }

        /// <summary>
        /// Assigning a replay resets playback to paused at step -1 and locks the slider. A non-null
        /// replay also rebuilds the trap tables and the header, top panel and footer values, and
        /// requires _logEntry to be set already.
        /// </summary>
        internal CktvReplayData ReplayData
        {
            get { return _replay; }
            set
            {
                _replay = value;
                _controls = CktvControls.Pause;
                _currentStep = -1;
                _sliderLocked = true;
                _gotoStep = INVALID;
                if (_replay != null)
                {
                    _totalSteps = _replay.fightLogs.Count;
                    footer.SetTotalSteps(_totalSteps);
                    RefreshSlider();
                    PreprocessTrapsLogs();
                    topPanel.SetClanNames(_replay);
                    header.SetCurrentTrophiesCount(0);
                    header.SetTotalTrophiesCount(_replay);
                    footer.SetCurrentTime(_logEntry.timeSlot.start);
                }
            }
        }

        private CktvControls _controlsField;

		
        /// <summary>
        /// Every assignment is forwarded to footer.OnVcrControl, so the footer reflects the control
        /// even when a handler sets it back to Pause.
        /// </summary>
        CktvControls _controls
        {
            get { return _controlsField; }
            set
            {
                _controlsField = value;
                footer.OnVcrControl(_controlsField);
            }
        }

        private int _currentStepBackedField;
        /// <summary>
        /// Every assignment raises _maxWatchedStep to at least step + 1; for example, reaching step
        /// 4 records 5.
        /// </summary>
        int _currentStep
        {
            get { return _currentStepBackedField; }
            set
            {
                _currentStepBackedField = value;
                _maxWatchedStep = Mathf.Max(_currentStepBackedField + 1, _maxWatchedStep);
            }
        }
        #endregion

        #region UI events

        /// <summary>
        /// Maps the slider position d in 0..1 to a step and stores it in _gotoStep for SetState to
        /// apply; for example, 11 steps and d 0.34 give Lerp 3.4, which rounds to 3. The call is
        /// ignored during programmatic updates and before playback has passed Start.
        /// </summary>
        public void OnSliderChanged(float d)
        {
            if (_sliderLocked || _fromState <= CktvState.Start)
            {
                return;
            }
            _gotoStep = Mathf.RoundToInt(Mathf.Lerp(0, _totalSteps - 1, d));
            footer.SetSliderState(_gotoStep, _totalSteps, updatePercent: false);
            _eggTimer.AddTimeLeftUpTo(0.5f); // make sure user can move the slider even if at the last seconds
        }

        public void OnExit()
        {
            Destroy();
        }

        /// <summary>
        /// The VCR buttons only set _controls; the pause handlers act on it on their next entry.
        /// </summary>
        public void OnPlay()
        {
            _controls = CktvControls.Play;
        }

        public void OnPause()
        {
            _controls = CktvControls.Pause;
        }

        public void OnForward()
        {
            _controls = CktvControls.Forward;
        }

        public void OnBack()
        {
            _controls = CktvControls.Back;
        }
        #endregion


    }
}
