/*
 * Lets a clan view, and where allowed edit, which of the season's daily war slots are active,
 * either today or in a future schedule. Init loads the season reference, grows a reusable pool of
 * ClanWarSlotPlate objects, fills their times and toggles, colours them and copies the clan's
 * current selection into _lastSelectedSlots. Plate toggles then edit that copy through
 * OnSelectPlate and UpdateChangableStatus, and OnAccteptTapped sends it to the defender rules.
 * Whether times show in UTC or local time is kept in a static field shared by all instances and
 * persisted in PlayerPrefs. Slot-change messages, the Today/Future selectors, accept callbacks and
 * the per-second check in Update all rebuild the panel by calling Init again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ClanWarSchedulingPanel : MonoBehaviour, MessageSchedulingWarSlotsChanged.ISubscriber, MessageWarSlotsChanged.ISubscriber
    {
        /// <summary>
        /// Used both as the PlayerPrefs key and as a boolean entry in the game reference that
        /// supplies the first-run default.
        /// </summary>
        const string REF_TIME_GLOBAL = "default_clan_war_time_global";

        /// <summary>
        /// NONE only means the setting has not been read yet; Awake replaces it with LOCAL or
        /// GLOBAL.
        /// </summary>
        public enum TimeState
        {
            NONE,
            LOCAL,
            GLOBAL
        }

        public enum PanelState
        {
            TODAY,
            FUTURE
        }

        /// <summary>
        /// Chooses a colour entry in coloredStates. EVEN and UNEVEN alternate between plates, and
        /// FINISHED marks slots that are past or no longer changeable.
        /// </summary>
        public enum PlateState
        {
            NONE,
            FINISHED,
            EVEN,
            UNEVEN
        }

        [Serializable]
        public class ColoredState
        {
            public PlateState state;
            public Color bgColor;
            public Color labelColor;
        }

        /// <summary>
        /// Each plate looks up its state here with Find, so the lookup expects one entry for every
        /// state the colouring methods assign.
        /// </summary>
        public List<ColoredState> coloredStates = new List<ColoredState>();

        public TabControl tabControl;
        public LabelLocalization currentTime;

        public GameObject currentTimeAM;
        public GameObject currentTimePM;

        public LabelLocalization attentionChangingMessage;

        public UIScrollView scrollView;
        public UIGrid uiGrid;
        public GameObject acceptButton;
        public LabelLocalization timeBeforeCanChangeLabel;
        public LabelLocalization infoMessageLabel;

        public GameObject platePrefab;
        public GameObject cheatForceSetFuture;

        public LabelLocalization globalLocalTime;
        public LabelLocalization globalLocalButtonLabel;

        Model.ClanWarSeasonRef _seasonRef;

        /// <summary>
        /// Pool of plates reused across Init calls. It only grows, and plate i shows
        /// _seasonRef.slots[i].
        /// </summary>
        List<ClanWarSlotPlate> _createdSlots = new List<ClanWarSlotPlate>();

        DoRarely _timerDoRarely = new DoRarely();

        bool _isChangable;
        PanelState _state;
        /// <summary>
        /// Working copy of the selected slot indices. Init builds it as a new list, so toggling
        /// plates does not touch the clan state's own list until a change is accepted.
        /// </summary>
        List<int> _lastSelectedSlots = new List<int>();

        /// <summary>
        /// Static, so the UTC/local choice outlives single panel instances for the whole session.
        /// Awake reads it once, and OnDestroy writes it back to PlayerPrefs.
        /// </summary>
        static TimeState GameSessionTimeState; 
        

        /// <summary>
        /// Public entry point. It always opens on today's schedule and selects the first tab to
        /// match.
        /// </summary>
        public void Init(bool changable)
        {
            Init(changable, PanelState.TODAY);
            tabControl.SelectItem(tabControl.Items[0], true);
        }

        /// <summary>
        /// Hides the panel when there is no active season or the season reference can't be found;
        /// otherwise it rebuilds plates, colours and status for the given mode and schedule.
        /// </summary>
        void Init(bool changable, PanelState state)
        {
            if (!Env.clan.rules.HasActiveClanSeason()) {
                gameObject.SetActive(false);
                return;
            }

            _seasonRef = Env.play.reference.Find<Model.ClanWarSeasonRef>(
                Env.clan.rules.GetClanState().seasonRef);

            if (_seasonRef == null) {
                gameObject.SetActive(false);
                return;
            }

            _isChangable = changable;
            _state = state;

            UpdateCurrentTime();
            UpdateTimeBeforeCanStartChange();

            CreateWarSlotPlates();
            InitWarSlotPlates();

            _lastSelectedSlots = new List<int>(GetEnabledWarSlots());

            if (changable) {
                cheatForceSetFuture.SetActive(false);
                InitChangableWarSlotPlates();
                UpdateChangableWarSlotPlatesColors();
                UpdateChangableStatus();

                // The lock length depends on the schedule shown and is quoted in the warning about
                // making changes.
                int lockMinutes = GetLockMinutes();
                attentionChangingMessage.nonLocalizedText = Strings.GetStringFormat("LID_ATTENTION_CHANGING_WILL_DISABLED_FOR_MINUTES", lockMinutes);
            }
            else {
                InitOverviewWarSlotPlates();
                UpdateWarSlotPlatesColors();
                attentionChangingMessage.nonLocalizedText = _state == PanelState.FUTURE
                    ? Strings.GetString("LID_FUTURE_SCHEDULE")
                    : Strings.GetString("LID_DAILY_SCHEDULE");
            }

            RefreshSlots();
        }

        void Awake()
        {
            // Only the first instance in a session reads the setting. With no saved choice, the
            // reference default decides and is saved at once; for example, a reference value of
            // true gives GLOBAL and stores 1.
            if (GameSessionTimeState == TimeState.NONE) {
                if (!PlayerPrefs.HasKey(REF_TIME_GLOBAL)) {
                    bool useLoca = Model.RefUtils.GetBoolOrDefault(Env.play.reference, REF_TIME_GLOBAL, false);
                    GameSessionTimeState = !useLoca ? TimeState.LOCAL : TimeState.GLOBAL;
                    PlayerPrefs.SetInt(REF_TIME_GLOBAL, !useLoca ? 0 : 1);
                }
                else {
                    int timeState = PlayerPrefs.GetInt(REF_TIME_GLOBAL, 0);
                    GameSessionTimeState = timeState == 0 ? TimeState.LOCAL : TimeState.GLOBAL;
                }
            }
        }

        void OnDestroy()
        {
            PlayerPrefs.SetInt(REF_TIME_GLOBAL, GameSessionTimeState != TimeState.GLOBAL ? 0 : 1);
        }

        void OnEnable()
        {
            GameMessenger.Get<MessageWarSlotsChanged>().Subscribe(this);
            GameMessenger.Get<MessageSchedulingWarSlotsChanged>().Subscribe(this);            
            UpdateTimeLabes();
        }

        /// <summary>
        /// Hides the pooled plates and drops their callbacks so a disabled panel gets no toggle
        /// events; InitWarSlotPlates reactivates the plates on the next Init.
        /// </summary>
        void OnDisable()
        {
            for (int i = 0; i < _createdSlots.Count; i++) {
                _createdSlots[i].gameObject.SetActive(false);
                _createdSlots[i].onToggleValueChanged = null;
            }

            GameMessenger.UnsubscribeFromAll(this);
        }

        void Update()
        {
            // Gated by DoEvery(1f). The clock is refreshed each time and the countdown while
            // changes are locked. Once changing is allowed but the countdown label is still
            // visible, Init rebuilds the panel so the toggles unlock.
            if (_timerDoRarely.DoEvery(1f)) {

                UpdateCurrentTime();

                if (timeBeforeCanChangeLabel != null) {
                    if (!CanChangeSlots()) {
                        UpdateTimeBeforeCanStartChange();
                    }
                    else if (timeBeforeCanChangeLabel.gameObject.activeSelf) {
                        Init(_isChangable, _state);
                    }
                }
            }
        }

        void CreateWarSlotPlates()
        {
            // Grows the pool up to the season's slot count. Plates are never destroyed here.
            while (_seasonRef.slots != null
                   && _createdSlots.Count < _seasonRef.slots.Count) {
                CreateSlotPlate();
            }
        }

        ClanWarSlotPlate CreateSlotPlate()
        {
            // New plates start hidden at the grid origin; InitWarSlotPlates activates and fills
            // them.
            var slotPlate = Utils.Instantiate(platePrefab);
            Utils.PlaceUnderAndApplyLayer(slotPlate, uiGrid.transform);
            slotPlate.transform.localPosition = Vector3.zero;
            slotPlate.SetActive(false);

            var slotPlateC = slotPlate.GetComponent<ClanWarSlotPlate>();
            _createdSlots.Add(slotPlateC);

            return slotPlateC;
        }

        void UpdateCurrentTime()
        {
            // Server UTC time, converted to the device zone in LOCAL mode. The format is 24-hour,
            // so the AM/PM markers stay hidden.
            DateTime now = Env.serverTime.UtcNow;
            
            if (GameSessionTimeState == TimeState.LOCAL) {
                now = now.ToLocalTime();
            }

            currentTime.nonLocalizedText = now.ToString("HH:mm", CultureInfo.InvariantCulture);
            currentTimeAM.SetActive(false);
            currentTimePM.SetActive(false);
        }

        void UpdateTimeLabes()
        {
            var isLocalTime = GameSessionTimeState == TimeState.LOCAL;
            globalLocalTime.nonLocalizedText = Strings.GetString(!isLocalTime ? "LID_GLOBAL_TIME" : "LID_LOCAL_TIME");
            globalLocalButtonLabel.nonLocalizedText = Strings.GetString(!isLocalTime ? "LID_CHANGE_TO_LOCAL_TIME" : "LID_CHANGE_TO_GLOBAL_TIME");
        }

        void UpdateTimeBeforeCanStartChange()
        {
            if (timeBeforeCanChangeLabel == null) {
                return;
            }

            var lockMinutes = GetLockMinutes();

            // Unlock time is the last change plus the lock length: today's schedule uses
            // lastWarSlotsChange and the future schedule uses lastSchedulingWarSlotsChange.
            // Example: last change 12:00 with a 30-minute lock gives 12:30, so at 12:10 the label
            // shows a 20-minute span.
            var whenCanChange = _state == PanelState.TODAY
                                ? Env.clan.rules.GetClanState().lastWarSlotsChange.AddMinutes(lockMinutes)
                                : Env.clan.rules.GetClanState().lastSchedulingWarSlotsChange.AddMinutes(lockMinutes);

            timeBeforeCanChangeLabel.nonLocalizedText = UIUtil.ToStringStyle1(whenCanChange - Env.serverTime.UtcNow);
        }

        void InitWarSlotPlates()
        {
            for (int i = 0; i < _seasonRef.slots.Count; i++) {
                var timeStart = _seasonRef.slots[i].startTime;
                var timeFinish = _seasonRef.slots[i].finishTime;
                
                // Slot times get the same conversion as the clock, so the plates and the clock
                // agree.
                if (GameSessionTimeState == TimeState.LOCAL) {
                    timeStart = timeStart.ToLocalTime();
                    timeFinish = timeFinish.ToLocalTime();
                }

                _createdSlots[i].gameObject.SetActive(true);
                _createdSlots[i].Init(timeStart, timeFinish);
            }
        }

        void InitOverviewWarSlotPlates()
        {
            List<int> enabledWarSlots = GetEnabledWarSlots();

            for (int i = 0; i < _seasonRef.slots.Count; i++) {
                // Overview mode shows the selection but disables the toggles and removes their
                // callbacks.
                _createdSlots[i].SetActiveToggle(enabledWarSlots.Contains(i));
                _createdSlots[i].onToggleValueChanged = null;                    
                _createdSlots[i].toggle.enabled = false;                
            }
        }

        void InitChangableWarSlotPlates()
        {
            bool canChange = CanChangeSlots();

            List<int> enabledWarSlots = GetEnabledWarSlots();

            for (int i = 0; i < _seasonRef.slots.Count; i++) {
                var slot = _seasonRef.slots[i];

                // Future slots always count as available; today's slots depend on the defender
                // rules at the current server time.
                bool isAvailable = _state == PanelState.FUTURE || Env.clan.defenderRules.IsSlotAvailableForChangeNow(slot, Env.serverTime.UtcNow);

                _createdSlots[i].SetActiveToggle(enabledWarSlots.Contains(i));
                _createdSlots[i].onToggleValueChanged = OnSelectPlate;
                // A toggle is usable only when the lock has expired and its slot is available; the
                // selection is shown either way.
                _createdSlots[i].toggle.enabled = canChange && isAvailable;
            }
        }

        void UpdateChangableWarSlotPlatesColors()
        {
            for (int i = 0; i < _seasonRef.slots.Count; i++) {
                var slot = _seasonRef.slots[i];

                bool isAvailable = _state == PanelState.FUTURE || Env.clan.defenderRules.IsSlotAvailableForChangeNow(slot, Env.serverTime.UtcNow);

                // Stripes by absolute index (slot 0 EVEN, slot 1 UNEVEN); an unavailable slot
                // overrides this with FINISHED.
                PlateState colorState = i%2 != 0 ? PlateState.UNEVEN : PlateState.EVEN;
                if (!isAvailable) {
                    colorState = PlateState.FINISHED;
                }

                var colors = coloredStates.Find(s => s.state == colorState);
                _createdSlots[i].SetBGColor(colors.bgColor);
                _createdSlots[i].SetLabelsColor(colors.labelColor);
            }
        }

        void UpdateWarSlotPlatesColors()
        {
            // Index just after the latest finished slot; striping restarts from there. Example:
            // slots 0 and 1 are finished, so this becomes 2; slot 2 gets (2-2)%2=0, EVEN, and slot
            // 3 gets (2-3)%2=-1, UNEVEN. In FUTURE nothing finishes, so it stays 0.
            int lastFinishedPlateIdx = 0;
            for (int i = 0; i < _seasonRef.slots.Count; i++) {

                PlateState state = PlateState.NONE;

                if (_state == PanelState.TODAY && IsSlotFinished(_seasonRef.slots[i], Env.serverTime.UtcNow)) {
                    state = PlateState.FINISHED;
                    lastFinishedPlateIdx = i + 1;
                }
                else {
                    state = (lastFinishedPlateIdx - i)%2 != 0 ? PlateState.UNEVEN : PlateState.EVEN;
                }

                var colors = coloredStates.Find(s => s.state == state);
                _createdSlots[i].SetBGColor(colors.bgColor);
                _createdSlots[i].SetLabelsColor(colors.labelColor);
            }
        }

        bool IsSlotFinished(Model.ClanWarSeasonRef.TimeSlot slot, DateTime now)
        {
            // A slot counts as finished once now is past its finish time on now's date.
            return now > slot.GetFinishTimeForDate(now);
        }

        void RefreshSlots()
        {
            uiGrid.Reposition();
            scrollView.ResetPosition();
            scrollView.UpdateScrollbars();
        }

        int GetLockMinutes()
        {
            int lockMinutes = 0;

            if (_state == PanelState.TODAY) {
                lockMinutes = Env.play.rules.consts.MinutesForLockChangingWarSlots;
            }
            else {
                lockMinutes = Env.play.rules.consts.MinutesForLockChangingSchedulingWarSlots;
            }

            return lockMinutes;
        }

        List<int> GetEnabledWarSlots()
        {
            // Today's schedule shows the active warSlots. The future schedule shows
            // schedulingWarSlots, or falls back to warSlots when nothing is scheduled yet.
            if (_state == PanelState.TODAY || 
                Env.clan.rules.GetClanState().schedulingWarSlots == null ||
                Env.clan.rules.GetClanState().schedulingWarSlots.Count == 0) {
                return Env.clan.rules.GetClanState().warSlots;
            }

            return Env.clan.rules.GetClanState().schedulingWarSlots;
        }

        /// <summary>
        /// Always false in overview mode; otherwise the lock check matches the schedule shown.
        /// </summary>
        bool CanChangeSlots()
        {
            if (!_isChangable) {
                return false;
            }

            return _state == PanelState.TODAY
                ? Env.clan.defenderRules.CanChangeWarSlots(Env.serverTime.UtcNow)
                : Env.clan.defenderRules.CanChangeSchedulingWarSlots(Env.serverTime.UtcNow);
        }

        public void UpdateChangableStatus()
        {
            List<int> warSlots = GetEnabledWarSlots();

            // Order-insensitive comparison: the counts match and every selected index appears in
            // the clan's list.
            bool isSame = _lastSelectedSlots.Count == warSlots.Count &&
                          _lastSelectedSlots.TrueForAll(s => warSlots.Contains(s));

            // The selection must match countOfDailySlots exactly. For example, with 3 required and
            // 2 selected, the message reports 1 missing.
            bool isEnoughSelectedSlots = _seasonRef.countOfDailySlots == _lastSelectedSlots.Count;
            bool canChange = CanChangeSlots();

            if (!isEnoughSelectedSlots) {
                infoMessageLabel.nonLocalizedText = Strings.GetStringFormat("LID_YOU_SELECT_NOT_ENOUGH_WAR_SLOTS", _seasonRef.countOfDailySlots - _lastSelectedSlots.Count);
            }
            else if (isSame) {
                infoMessageLabel.nonLocalizedText = Strings.GetString("LID_NEW_WAR_SLOTS_HAS_NO_CHANGES");
            }

            // Accept shows only when changes are unlocked, the selection is complete and it
            // differs from the stored one. The countdown shows only while locked, and the info
            // message only while unlocked and something blocks accept.
            acceptButton.SetActive(canChange && isEnoughSelectedSlots && !isSame);
            timeBeforeCanChangeLabel.gameObject.SetActive(!canChange);
            infoMessageLabel.gameObject.SetActive(canChange && (!isEnoughSelectedSlots || isSame));
        }

        public void OnGlobalLocalTimeToggle()
        {
            // Flips between GLOBAL and LOCAL and redraws the clock, the labels and the plate
            // times; selections and colours are left as they are.
            GameSessionTimeState = 
                GameSessionTimeState != TimeState.GLOBAL ? TimeState.GLOBAL : TimeState.LOCAL;

            UpdateCurrentTime();
            UpdateTimeLabes();
            InitWarSlotPlates();
        }

        #region Events

        /// <summary>
        /// Each change message rebuilds the panel only when it concerns the schedule being shown.
        /// </summary>
        public void OnWarSlotsChanged()
        {
            if (_state == PanelState.TODAY) {
                Init(_isChangable, _state);
            }
        }

        public void OnSchedulingWarSlotsChanged()
        {
            if (_state == PanelState.FUTURE) {
                Init(_isChangable, _state);
            }
        }

        public void OnAccteptTapped()
        {
            // Checks run in order: selection size, lock, then the current member's permission. The
            // last two warnings pass Init as their callback. If all pass, the selection goes to
            // the request for the schedule shown, with Init as the completion callback.
            if (_lastSelectedSlots.Count > _seasonRef.countOfDailySlots) {
                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_SELECT_TOO_MANY_WAR_SLOTS);
                return;
            }

            if (!CanChangeSlots()) {
                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.WAR_SLOTS_ALREADY_CHANGED, () => Init(_isChangable, _state));
                return;
            }

            if (!Env.clan.rules.ICanChangeWarSlots(Env.clan.rules.GetCurrentMember())) {
                ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_CHANGE_WAR_SLOTS_INVALID_ACCESS_LEVEL, () => Init(_isChangable, _state));
                return;
            }

            if (_state == PanelState.TODAY) {
                Env.clan.defenderRules.ChangeWarSlots(_lastSelectedSlots, () => Init(_isChangable, _state));
            }
            else {
                Env.clan.defenderRules.ChangeSchedulingWarSlots(_lastSelectedSlots, () => Init(_isChangable, _state));
            }
        }

        void OnSelectPlate(ClanWarSlotPlate plate)
        {
            // Reads the toggle's value as the new choice. Selecting beyond countOfDailySlots turns
            // the toggle back off and plays the hint instead of adding the index.
            int selectedPlateIdx = _createdSlots.IndexOf(plate);

            if (plate.toggle.value) {
                if (!_lastSelectedSlots.Contains(selectedPlateIdx)) {
                    if (_lastSelectedSlots.Count >= _seasonRef.countOfDailySlots) {
                        plate.SetActiveToggle(false);
                        if (plate.animationHintCantSelect != null) {
                            plate.animationHintCantSelect.Play();
                        }
                    }
                    else {
                        _lastSelectedSlots.Add(selectedPlateIdx);
                    }
                }
            }
            else {
                _lastSelectedSlots.Remove(selectedPlateIdx);
            }

            // Keeps the indices ascending before they are compared or sent.
            _lastSelectedSlots.Sort();

            UpdateChangableStatus();
        }

        #endregion

        /// <summary>
        /// Switching schedules reinitialises the panel; the call is ignored when that schedule is
        /// already shown.
        /// </summary>
        public void OnSelectToday()
        {
            if (_state == PanelState.TODAY) {
                return;
            }
            Init(_isChangable, PanelState.TODAY);
        }

        public void OnSelectFuture()
        {
            if (_state == PanelState.FUTURE) {
                return;
            }
            Init(_isChangable, PanelState.FUTURE);
        }

        public void OnCheatForseSetFutureScheduling()
        {
        }
    }
}
