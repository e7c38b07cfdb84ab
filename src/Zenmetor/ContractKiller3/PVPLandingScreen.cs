/*
 * Drives the PVP landing page, switching between event panels and leaderboards. On Start it
 * initializes the player and clan leaderboards and both event panels behind a modal wait dialog,
 * with the network auto-resolver disabled. It re-enables the resolver once both panels report that
 * setup has finished. UpdatePanels shows the event tabs and win-streak block when either a global
 * or a bracketed PVP event exists, shows the leaderboards otherwise, and applies the Invasion or
 * Normal theme. It runs after setup, through each panel's update callback, and on
 * leaderboard-update messages, which the screen receives only while active.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using NGUIControlsLibrary;
using System;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Zenmetor.ContractKiller3 {

    public class PVPLandingScreen : PageScreen, Message.ISubscriber, MessageLeaderboardsUpdated.ISubscriber {

        // Tabs
        public GameObject GlobalAndBracketTabButtons;
        public TabButton GlobalEventTabButton1;
        public TabButton BracketEventTabButton1;

        // Panels
        public PVPPanel CommonPanel;
        public GameObject EventsGameObject;
        public PVPEventPanel GlobalEventPanel;
        public PVPEventPanel BracketedEventPanel;

        public GlobalLeaderboardsPage Leaderboards;
        public GlobalClanLeaderboardsPage ClanLeaderboards;
        public UIScrollView LeaderboardsScrollView;
        public UIGrid LeaderboardsUIGrid;
        public GameObject LeaderboardsPanel;
        public TabButton ClanLeaderboardsButton;
        public TabButton LeaderboardsButton;
        public GameObject PlayerWinStreakBlock;

        public TabControl LeaderboardsTabControl;

        private AutoColorizer _colorizer;
        /// <summary>
        /// Counts event panels still finishing setup: InitPanels sets it to 2, one per panel, and
        /// each SetupPanelFinished call lowers it; zero means nothing is pending.
        /// </summary>
        private int _setupActionInProcess = 0;
        /// <summary>
        /// Keeps the nickname dialog once created, so SetupPanelFinished opens it at most once; it
        /// is never cleared here.
        /// </summary>
        private NicknameDialog _showedChangeNickNameDialog = null;

        private void Awake() {
            _colorizer = GetComponent<AutoColorizer>();
        }

        public override string TopPanelTitle {
            get { return "LID_PVP_LANDING_SCREEN_TITLE"; }
        }

        public override BottomBoard.Category BottomBoardCategory {
            get { return BottomBoard.Category.PVP; }
        }

        public override string GetScreenName() {
            return _pageName + "PVPLandingScreen";
        }

        public override void OnOpened() {
            base.OnOpened();
            GameMessenger.Get<MessageCurrencyMode>().Send(MessageCurrencyMode.Mode.PVPEvent);
        }

        protected override void Select(ScreenPage page) {
            // When the scroll view has no panel yet, this returns before base.Select, so the page
            // is not selected at all.
            if (LeaderboardsScrollView.panel == null) {
                return;
            }
            Leaderboards.ResetScrollViewSize();
            LeaderboardsScrollView.ResetPosition();
            base.Select(page);
        }

        private void Start() {
            LeaderboardsScrollView.panel.ResetAnchors();
            LeaderboardsScrollView.panel.UpdateAnchors();
            InitPanels();
        }

        protected override void OnActivate() {
            Env.clan.TryToShowClanSeasonStart();
            Env.clan.TryToShowClanWarTrophiesReward();
            Env.play.TryToShowCVAOffer();
            Env.play.TryToShowPVPEventRewardDialogs();
            Env.play.TryToShowClanWarsRewardDialog();
            Env.play.TryToShowSDExplanationDialog();

            Env.rewardEvents.TryToShowAlert();
            Env.rewardEvents.TryToShowRewards();

            GlobalEventPanel.OnActivate();
            BracketedEventPanel.OnActivate();

            // Paired with the Unsubscribe in OnDeactivate, so leaderboard updates reach
            // UpdatePanels only while the screen is active.
            GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
        }

        protected override void OnDeactivate() {
            GlobalEventPanel.OnDeactivate();
            BracketedEventPanel.OnDeactivate();

            GameMessenger.Get<MessageLeaderboardsUpdated>().Unsubscribe(this);

            // If the screen is deactivated with setup still pending, zeroing the counter makes
            // later SetupPanelFinished callbacks do nothing. The auto-resolver and modal wait are
            // restored here instead.
            if (_setupActionInProcess > 0) {
                _setupActionInProcess = 0;
                Env.netflow.EnableAutoResolver();
                DialogWait.HideModal();
            }
        }

        public void OnLeaderboardsUpdated() {
            UpdatePanels();
        }

        [ContextMenu("Change theme")]
        private void ChangeTheme() {
            Leaderboards.theme = "Invasion";
            ClanLeaderboards.theme = "Invasion";
            _colorizer.ApplyColor("Invasion", false);
        }

        //------------------------------------------------------------------------------------
        private void InitPanels() {
            SetupPanelsStart();

            int eventPlayers = RefUtils.GetInt(Env.play.reference, "max_leaderboards_entries_pvp_event");
            int bracketPlayers = RefUtils.GetInt(Env.play.reference, "max_leaderboards_entries_pvp_event_bracketed");

            Leaderboards.Init(Env.play.GetLeaderboardName(), Env.staticData.MaxPlayersInLeaderboard, "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding", LeaderboardsScrollView, LeaderboardsUIGrid, null);
            ClanLeaderboards.Init(Env.play.GetClanLeaderboardName(), Env.staticData.MaxPlayersInLeaderboard, "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding", LeaderboardsScrollView, LeaderboardsUIGrid, null);

            // The lambda tests this reference with Unity's object bool check, which is false once
            // the component is destroyed, so a late panel callback skips UpdatePanels.
            var weakDebug = this;
            var update_ = new Action(() => {
                if (!weakDebug) {
                    return;
                }
                weakDebug.UpdatePanels();
            });

            // Set before the Init calls in case a panel reports completion synchronously; the
            // modal hides only after the second SetupPanelFinished call.
            _setupActionInProcess = 2;
            GlobalEventPanel.Init(eventPlayers, EventType.PVPEvent, update_, SetupPanelFinished);
            BracketedEventPanel.Init(bracketPlayers, EventType.PVPBracketEvent, update_, SetupPanelFinished);

            CommonPanel.Init();

            UpdatePanels();
        }

        private void SetupPanelsStart() {
            DialogWait.ShowModal();
            Env.netflow.DisableAutoResolver();
        }

        private void SetupPanelFinished() {
            if (_setupActionInProcess > 0) {
                _setupActionInProcess--;

                if (_setupActionInProcess <= 0) {
                    Env.netflow.EnableAutoResolver();
                    DialogWait.HideModal();

                    if (!Env.play.rules.gameState.nicknameChanged
                        && _showedChangeNickNameDialog == null)
                    {
                        // Runs only after both panels finish, so the dialog never opens under the
                        // modal wait. InitPanels is handed over as the dialog's callback.
                        _showedChangeNickNameDialog = NicknameDialog.Create(gameObject, InitPanels);
                    }
                }
            }
        }

        private void UpdatePanels() {
            var activePVPEventRef = Env.leaderboards.GetCurrentEventRef<PVPEventRef>(EventType.PVPEvent);
            bool eventExists = activePVPEventRef != null;
            bool bracketEventExists = (Env.leaderboards.GetCurrentEventRef(EventType.PVPBracketEvent) != null);
            bool oneIsExists = (eventExists || bracketEventExists);

            EventsGameObject.SetActive(oneIsExists);
            PlayerWinStreakBlock.SetActive(oneIsExists);

            GlobalAndBracketTabButtons.SetActive(eventExists && bracketEventExists);

            if (oneIsExists) {
                // An already selected tab is kept; otherwise the global event tab wins if its
                // event exists, else the bracketed one. For example, with only a bracketed event,
                // BracketEventTabButton1 is selected. The two tab buttons themselves show only
                // when both events exist.
                var tabButtonToSelect = _currentTabButton;
                if (_currentTabButton == null) {
                    tabButtonToSelect = eventExists ? GlobalEventTabButton1 : BracketEventTabButton1;
                }
                if (_currentTabButton == null) {
                    TabControl.SelectItem(tabButtonToSelect, true);
                }

                LeaderboardsPanel.gameObject.SetActive(false);

                // With an event shown, the leaderboards tab selection is cleared so only the event
                // tabs stay selected.
                LeaderboardsTabControl.SelectItem(null, true);
            } else {
                LeaderboardsPanel.gameObject.SetActive(true);

                // Without events the leaderboards tab is chosen only when no event tab was
                // current, and the event TabControl is cleared after.
                if (_currentTabButton == null) {
                    LeaderboardsTabControl.SelectItem(LeaderboardsButton, true);
                }

                TabControl.SelectItem(null, true);
            }

            // CommonPanel is re-initialized on every update, not only during setup.
            CommonPanel.Init();

            // The theme follows whether an invasion bot reference is active and is applied to both
            // leaderboards and the colorizer, as ChangeTheme does by hand.
            var isInvasionActive = Env.play.invasion.activeInvasionBotRef != null;
            var theme = isInvasionActive ? "Invasion" : "Normal";

            Leaderboards.theme = theme;
            ClanLeaderboards.theme = theme;
            _colorizer.ApplyColor(theme, false);
        }
    }
}
