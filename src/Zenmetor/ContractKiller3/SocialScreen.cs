/*
 * Social screen whose tab pages are the battle log, global player and clan leaderboards, challenge
 * log and clan war log, all sharing one scroll view and grid. OnActivate records the scroll
 * panel's top anchor offset, initializes every page, and selects the default tab when no page is
 * active. Select restores that offset and resets scrolling before each page switch. Init sets the
 * badge counts for the battle and challenge logs, and selecting those pages hides their badges.
 */
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class SocialScreen : PageScreen
    {
        public UIScrollView ScrollView;
        public UIGrid UIGrid;

        public BattleLogPage BattleLog;
        public GlobalLeaderboardsPage Leaderboards;
        public GlobalClanLeaderboardsPage ClanLeaderboards;
        public ChallengeLogPage ChallengeLog;
        public ClanWarLogPage ClanWarLog;

        public GameObject BattleLogBadge;
        public LabelLocalization BattleLogBadgeLabel;

        public GameObject ChallengeLogBadge;
        public LabelLocalization ChallengeLogBadgeLabel;

        public TabButton DefaultSelectedButton;
        /// <summary>
        /// Captured on each activation and restored on every page switch.
        /// </summary>
        private int _initialScrollViewTopOffset;

        public override string TopPanelTitle
        {
            get { return "LID_LEADER_BOARD_SCREEN_TITLE"; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.None; }
        }

        public override string GetScreenName()
        {
            // The page name comes from PageScreen, so a page name X yields "XSocial".
            return _pageName + "Social";
        }

        /// <summary>
        /// The reset runs before base.Select, so the new page starts with the original panel top
        /// and scroll position. Pages that are not a SocialScreenPage switch without touching any
        /// badge.
        /// </summary>
        protected override void Select(ScreenPage page)
        {
            Leaderboards.ResetScrollViewSize();
            ScrollView.panel.topAnchor.absolute = _initialScrollViewTopOffset;
            ScrollView.ResetPosition();

            var socialPage = page as SocialScreenPage;

            if (socialPage != null)
            {
                switch (socialPage.TypeOfPage)
                {
                    case SocialScreenPage.PageType.BattleLog:
                        HideBattleLogBadge();
                        break;

                    case SocialScreenPage.PageType.ChallengeLog:
                        HideChallengeLogBadge();
                        break;
                }
            }

            base.Select(page);
        }

        /// <summary>
        /// Badges may be left unassigned in the prefab, hence the null checks here and in Init.
        /// </summary>
        private void HideBattleLogBadge()
        {
            //hide badge on tapping on button
            if (BattleLogBadge != null)
            {
                BattleLogBadge.SetActive(false);
            }
        }

        private void HideChallengeLogBadge()
        {
            if (ChallengeLogBadge != null)
            {
                ChallengeLogBadge.SetActive(false);
            }
        }

        protected override void OnActivate()
        {
            _initialScrollViewTopOffset = ScrollView.panel.topAnchor.absolute;

            // Both leaderboards use the same plate prefab path and the same size cap from static
            // data.
            Leaderboards.Init(Env.play.GetLeaderboardName(), Env.staticData.MaxPlayersInLeaderboard, "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding", ScrollView, UIGrid);
            ClanLeaderboards.Init(Env.play.GetClanLeaderboardName(), Env.staticData.MaxPlayersInLeaderboard, "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding", ScrollView, UIGrid);
            BattleLog.Init(ScrollView, UIGrid);

            // Hides a game center button found by its scene name, if one is currently active.
            GameObject iapGO = GameObject.Find("4. GCButton");
            if (iapGO != null)
            {
                iapGO.gameObject.SetActive(false);
            }

            ChallengeLog.Init(ScrollView, UIGrid);
            ClanWarLog.Init(ScrollView, UIGrid);

            // The default tab is selected only when no page is active yet; otherwise the current
            // page is kept.
            if (_activePage == null)
            {
                TabControl.SelectItem(DefaultSelectedButton, true);
            }
        }

        /// <summary>
        /// Each badge is shown only for a positive count, but its label always gets the number, so
        /// 0 hides the badge and leaves the label reading "0". Each label must be assigned whenever
        /// its badge is.
        /// </summary>
        public void Init(int newMailsOnBattleLogCount, int newMailsOnChallengeLogCount)
        {
            if (BattleLogBadge != null)
            {
                //badge visibility
                BattleLogBadge.SetActive(newMailsOnBattleLogCount > 0);
                BattleLogBadgeLabel.nonLocalizedText = newMailsOnBattleLogCount.ToString();
            }

            if (ChallengeLogBadge != null)
            {
                //badge visibility
                ChallengeLogBadge.SetActive(newMailsOnChallengeLogCount > 0);
                ChallengeLogBadgeLabel.nonLocalizedText = newMailsOnChallengeLogCount.ToString();
            }
        }
    }
}
