/*
 * Drives a clan-season event screen: it decides whether the current event is live, then either
 * fills the title, timer, leaderboard, rewards and rules tabs or switches the layout to a disabled
 * state. Init is the entry point; when online and outside the tutorial it validates the event, and
 * if the event is not yet available it syncs leaderboards and validates again from that callback.
 * A per-second tick from Env.leaderboards keeps the timer running and re-validates when the
 * remaining time disappears. All tabs share one scroll view and grid, so Select clears the
 * previous page's leftovers before showing the new one.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;
using Zenmetor.Localization;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
    public class ClanSeasonEventPanel : ScreenPage, Message.ISubscriber, MessageLeaderboardsUpdated.ISubscriber
    {
        public LabelLocalization Name;
        public Transform TitleIconOffset;
        public UITimer Timer;
        public LabelLocalization Rank;
        public UIScrollView ScrollView;
        public UIGrid UIGrid;

        /// <summary>
        /// Applied to UIGrid.cellHeight when the leaderboard or rewards tab is chosen; the rules
        /// tab keeps whichever height was set last.
        /// </summary>
        public int LeaderboadPlateHeight;
        public int RewardPlateHeight;

        public NGUIControlsLibrary.TabControl TabControl;
        public NGUIControlsLibrary.TabButton SelectedButton;

        public ClanSeasonLeaderboardsPage Leaderboards;
        public ClanSeasonRewardsPage Rewards;

        public RulesPage Rules;
        public UIPositionsSwitcher Switcher;
        public LabelLocalization PlayerWinStreakValue;

        public bool ClanEvent;
        
        public LabelLocalization debugInfo;

        public GameObject ContentPlateGO;
        public GameObject LoadingPlateGO;

        string _id;
        EventType _eventType;
        Action _onActivityChanged;
        Action _onSetupFinished;
        string _leaderboardId;
        /// <summary>
        /// True only when the event id is non-empty and a remaining time exists; it gates the timer
        /// updates and default-tab selection.
        /// </summary>
        bool _enabled;

        RankedLeaderboardEntry _playerEntry;

        int _maxEntries;

        /// <summary>
        /// The page object last shown by Select; it stays null until the first selection, which
        /// keeps Update trying to select the default tab.
        /// </summary>
        GameObject _activePage;

        public void Init(int maxEntries, EventType eventType, Action onActivityChanged, Action onSetupFinished)
        {
            _maxEntries = maxEntries;
            this._eventType = eventType;
            this._id = Env.leaderboards.GetCurrentEventId(this._eventType);
            this._onActivityChanged = onActivityChanged;
            this._onSetupFinished = onSetupFinished;

            // With no connection or an active tutorial the panel goes straight to the disabled
            // layout and still reports setup as finished.
            if (Env.props.Online && Env.tutorial == null)
            {
                // If the event is not yet known, UpdateLeaderboards syncs and
                // OnLeaderboardsUpdated validates a second time, so setup finishes on either
                // outcome.
                ValidateEvent(_onSetupFinished, UpdateLeaderboards);
            }
            else
            {
                SetupDisabled();

                this._onSetupFinished.InvokeEvent();
            }
        }

        void ValidateEvent(Action ifEnabled, Action ifDisabled)
        {
            // The id is read again because a leaderboard sync may have changed the current event
            // since Init.
            this._id = Env.leaderboards.GetCurrentEventId(this._eventType);
            _enabled = !string.IsNullOrEmpty(_id) && Env.leaderboards.GetCurrentEventRemainingTime(this._eventType).HasValue;

            if (_enabled)
            {
                SetupEnabled();
                ifEnabled.InvokeEvent();
            }
            else
            {
                ifDisabled.InvokeEvent();
            }
        }

        void SetupEnabled()
        {
            var seasonRef = Env.leaderboards.GetCurrentEventRef<ClanWarSeasonRef>(this._eventType);
            UpdateView(Env.leaderboards.GetCurrentEventRemainingTime(this._eventType), this._eventType);

            // DestroyImmediate is needed here: Destroy is deferred to the end of the frame, so
            // childCount would never drop and the loop would not end.
            while (TitleIconOffset != null && TitleIconOffset.childCount > 0)
            {
                DestroyImmediate(TitleIconOffset.GetChild(0).gameObject);
            }

            Name.nonLocalizedText = Strings.GetStringFormat("LID_SEASON_NUMBER") + seasonRef.seasonNumber.ToString();

            _leaderboardId = Env.leaderboards.GetCurrentEventTelbeToName(this._eventType);


            // The loading plate stays up until the leaderboard calls back into UpdateRank, which
            // swaps it for the content plate.
            ContentPlateGO.SetActive(false);
            LoadingPlateGO.SetActive(true);
            Leaderboards.Init(_leaderboardId, _maxEntries, "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding", ScrollView, UIGrid, UpdateRank);
            Leaderboards.UpdateLeaderBoards();

            Rewards.Init(_id, ClanEvent, ScrollView, UIGrid);

            Rules.InitClanWarSeason(seasonRef, ScrollView, UIGrid);

            Switcher.SetPositionNumber(1);

            _onActivityChanged.InvokeEvent();

            UpdateDebugInfoForEvent();
        }

        void SetupDisabled()
        {
            Switcher.SetPositionNumber(0);

            _onActivityChanged.InvokeEvent();
        }

        public void OnActivate()
        {
            GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);

            UpdateDebugInfoForEvent();
        }

        public void OnDeactivate()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnLeaderboardsSelected()
        {
            UIGrid.cellHeight = LeaderboadPlateHeight;
            Select(Leaderboards);
        }

        public void OnRewardsSelected()
        {
            UIGrid.cellHeight = RewardPlateHeight;
            Select(Rewards);
        }

        public void OnRulesSelected()
        {
            Select(Rules);
        }

        public void OnLeaderboardsUpdated()
        {
            // Runs after the sync started by UpdateLeaderboards; an event that is still
            // unavailable now ends in the disabled layout instead of another sync.
            ValidateEvent(_onSetupFinished, () =>
                            {
                                SetupDisabled();

                                _onSetupFinished.InvokeEvent();
                            });
        }

        void UpdateView(TimeSpan? timeRemaining, EventType eventType)
        {
            // The tick is raised for every event type, so only this panel's type is handled.
            if (eventType != _eventType)
                return;

            if (_enabled)
            {
                if (timeRemaining.HasValue)
                {
                    Timer.UpdateTimer((int)timeRemaining.Value.TotalSeconds);
                }
                else
                {
                    // The remaining time vanished while enabled, so the event is checked again
                    // with only the disabled fallback supplied.
                    ValidateEvent(null, SetupDisabled);
                }
            }
        }

        void Start()
        {
            // Subscribed in Start and removed in OnDestroy, so ticks keep arriving between
            // OnDeactivate and OnActivate.
            Env.leaderboards.OnNewSecond += UpdateView;
        }

        void OnDestroy()
        {
            // Can be null on app closing.
            if (Env.leaderboards != null)
            {
                Env.leaderboards.OnNewSecond -= UpdateView;
            }
        }

        void Update()
        {
            TryAcivateDefaultPage();
        }

        void TryAcivateDefaultPage()
        {
            // Retries every frame until a page has been chosen through Select, since the tab
            // control may not yet be active in the hierarchy.
            if (_enabled && TabControl.gameObject.activeInHierarchy && _activePage == null)
            {
                TabControl.SelectItem(SelectedButton, true);
            }
        }

        void UpdateRank(RankedLeaderboardEntry entry)
        {
            if (!ContentPlateGO.activeSelf)
            {
                ContentPlateGO.SetActive(true);                
            }
            LoadingPlateGO.SetActive(false);

            if (Env.clan.rules.HasActiveClanSeason())
            {
                var rankString = Strings.GetString("LID_N_A");
                // A null entry is shown as the N/A string; otherwise the rank value is truncated
                // to an int.
                if (entry != null)
                    rankString = ((int)entry.entryValueRank).ToString();
                Rank.nonLocalizedText = Strings.GetStringFormat("LID_MY_RANK_NUMBER", rankString);
            }
            else
            {
                Rank.nonLocalizedText = Strings.GetStringFormat("LID_MY_RANK_NUMBER", Strings.GetString("LID_N_A"));
            }
        }

        void UpdateLeaderboards()
        {
            Env.leaderboards.SyncIfNeeded(OnLeaderboardsUpdated, true);
        }

        void Select(Component page)
        {            
            var pageGO = page.gameObject;

            Leaderboards.ResetScrollViewSize();

            if (_activePage != pageGO)
            {
                _activePage = pageGO;

                Leaderboards.gameObject.SetActive(false);
                Rewards.gameObject.SetActive(false);
                Rules.gameObject.SetActive(false);

                // Removes every child of the scroll view except the grid: child 0 is taken unless
                // it is the grid, in which case child 1 is. DestroyImmediate makes childCount fall
                // at once, so the loop ends with only the grid left.
                while (ScrollView.transform.childCount > 1)
                {
                    var c = ScrollView.transform.GetChild(0).gameObject;
                    if (c == UIGrid.gameObject)
                        c = ScrollView.transform.GetChild(1).gameObject;

                    DestroyImmediate(c);
                }

                // Scroll to top.
                ScrollView.ResetPosition();

                // All pages are hidden first and this one is activated last, so it is enabled
                // against the cleared scroll view.
                _activePage.SetActive(true);
            }
        }

        void UpdateDebugInfoForEvent()
        {
            debugInfo.gameObject.SetActive(false);
            return;
        }

        public override string GetPageName()
        {
            return _eventType.ToString();
        }       
    }
}
