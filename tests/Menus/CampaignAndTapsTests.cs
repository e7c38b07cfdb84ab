using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using static Tests.Menus.MenuScreensTests;
using static Tests.Menus.MenuJobsTests;

namespace Tests.Menus
{
    // The campaign map on a network and the taps that reach their handlers through their prefabs:
    // the chapter overlay's early unlock, the landing screen's traps information and the base
    // upgrade's lock.
    public class CampaignAndTapsTests : System.IDisposable
    {
        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            LeaveTheMenu();
        }

        // The menu presents chapter_02's promo once, in its early unlock dialog: the player closes it.
        static void PastThePromo()
        {
            var presented = Shown<EarlyUnlockDialog>();
            Click(Button(presented, "CloseButton"));
            Frames.RunUntil(() => presented == null);
        }

        // With the device on a network, the campaign tab opens the map on its chapter, already up to
        // date, and a mission is started from its briefing: its level loads.
        [Fact]
        public void OnANetworkTheCampaignMapOpensAndAMissionStarts()
        {
            StartedPastTheTutorial();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            ScreensManager menu = MenuScene();
            MissionRef mission = null;
            string log = Logged(() => mission = PlayedFromItsBriefing(menu), () => Application.loadedLevelName == "LevelLoader");
            Assert.Equal("LevelLoader", Application.loadedLevelName);
            Assert.Same(mission, PrototypeGame.Mission.Ref);
            Assert.False(log.Contains("Exception"), log);
        }

        // A player past the elite tutorial wins Mission_003, and the landing screen's endless button
        // opens the map on the endless pin's side panel. A second later he taps Mission_004's node,
        // and a second after that the endless pin again: 3 s later the pin's panel, the one the pool
        // hands back, is still shown, and the bottom board's play offers its tickets. Then
        // Mission_001's node, Mission_004's and Mission_001's again: 3 s later its briefing is shown
        // and its play button starts it.
        [Fact]
        public void ASidePanelShownAgainStaysOnTheMap()
        {
            StartedPastTheTutorial();
            Env.play.SetEliteModeTutorialState(EliteModeTutorialState.Completed);
            Modes.EndlessModeTests.Win("Mission_003");
            ScreensManager menu = MenuScene();
            Click(((LandingScreen)menu.GetCurrentScreen()).EndlessModeButton.gameObject);
            var campaign = Modes.EndlessModeTests.Campaign(menu);
            var nodes = campaign.GetComponentsInChildren<MissionNodePlate>();
            GameObject Node(System.Func<MissionRef, bool> mission) => nodes.Single(p => mission(p.CurrentMission)).gameObject;
            GameObject pin = Node(m => m.mission_type == MissionType.endless), a = Node(m => m.id == "Mission_001"), b = Node(m => m.id == "Mission_004");
            CampaignScreenSidePanel Shown3sAfter(params GameObject[] taps)
            {
                string log = Logged(() => { foreach (var node in taps) { Frames.RunUntil(() => false, 30); Click(node); } Frames.RunUntil(() => false, 55); });
                Assert.False(log.Contains("Exception"), log);
                Assert.True(campaign.CurrentSidePanel != null && campaign.CurrentSidePanel.gameObject.activeInHierarchy);
                return campaign.CurrentSidePanel;
            }
            var endless = (CampaignScreenSidePanelEndlessMode)Shown3sAfter(b, pin);
            Modes.EndlessModeTests.PlayTapped();
            Assert.True(endless.ticketGroup.activeSelf);

            var briefing = (CampaignScreenSidePanelBriefing)Shown3sAfter(a, b, a);
            Click(briefing.transform.Find("PlayButton").gameObject);
            Frames.RunUntil(() => Application.loadedLevelName == "LevelLoader");
            Assert.Equal("Mission_001", PrototypeGame.Mission.Ref.id);
        }

        // The campaign map's second chapter is on promo: locked until its date, it can be bought
        // early. Past the menu's presentation of the promo, a tap on the chapter's plate shows its
        // overlay, whose early unlock button opens the early unlock dialog; with too little hard
        // currency its buy is refused with a dialog that OK closes, and with enough it buys the
        // chapter's unlock, and the overlay drops its early unlock button.
        [Fact]
        public void APromoChapterIsBoughtEarlyFromItsOverlay()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            PastThePromo();
            Click(menu.BottomBoard.CampaignButton.gameObject);
            var campaign = Opened<PVECampaignScreen>(menu);
            ChapterSelectionPlate plate = null;
            Frames.RunUntil(() => (plate = campaign.GetComponentsInChildren<ChapterSelectionPlate>().FirstOrDefault(p => p.NormalChapter.id == "chapter_02")) != null);
            string log = Logged(() => Click(plate.gameObject));
            Assert.Equal("chapter_02", (string)campaign.SelectedChapter.id);
            Assert.True(campaign.ChapterInfoOverlayPlate.IsActive(), log);
            var currencies = Env.play.rules.GetCurrencyRules();
            long hc = currencies.GetCurrencyAmount("hc");
            currencies.ConsumeCurrency("hc", hc - 10);
            log += Logged(() => Click(Button(campaign.ChapterInfoOverlayPlate, "EarlyUnlockButton")));
            var early = Shown<EarlyUnlockDialog>();
            GameObject buy = early.GetComponentInChildren<StoreBuyButton>().gameObject;
            Click(buy);
            var refused = Shown<StandardDialog>();
            Assert.Equal(10, currencies.GetCurrencyAmount("hc"));
            Click(Button(refused, "OkGroup/ButtonOK"));
            Frames.RunUntil(() => refused == null && early.IsVisible());
            Assert.True(early.IsVisible());

            currencies.AddCurrency("hc", hc - 10);
            log += Logged(() => Click(buy), () => early == null);
            Assert.True(early == null, log);
            Assert.True(Env.play.rules.gameState.Inventory.HasItem("unlock_chapter_02"));
            Assert.Equal(hc - 20, currencies.GetCurrencyAmount("hc"));
            Assert.False(Env.play.rules.IsPromoEarlyUnlockActive(System.DateTime.UtcNow, campaign.SelectedChapter));
            Assert.False(campaign.ChapterInfoOverlayPlate.EarlyUnlockButton.activeSelf);
            Assert.False(log.Contains("Exception"), log);
        }

        // The landing screen's traps information button opens the traps' information dialog, whose
        // scroll view lists the traps (each one's picture from the traps' atlas, and its name); its
        // close button closes it.
        [Fact]
        public void TheTrapsInformationOpensFromTheLandingScreenAndClosesByItsButton()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            var landing = (LandingScreen)menu.GetCurrentScreen();
            TrapsInformationDialog dialog = null;
            PastThePromo();
            string log = Logged(() => { Click(Button(landing, "TrapsInfoButton")); dialog = Shown<TrapsInformationDialog>(); });
            Assert.True(dialog.ScrollView.gameObject.activeInHierarchy, log);
            var content = dialog.ScrollView.GetComponentInChildren<TrapsInformationDialogContent>();
            Assert.True(content != null, log);
            Assert.Equal(new[] { Strings.GetString("LID_TRAP_MINE"), Strings.GetString("LID_TRAP_SLOW") },
                content.GetComponentsInChildren<UILabel>().Select(label => label.text));
            Assert.All(content.GetComponentsInChildren<UISprite>(), trap => Assert.NotNull(trap.atlas));
            log += Logged(() => Click(Button(dialog, "CloseButton")), () => dialog == null);
            Assert.True(dialog == null);
            Assert.False(log.Contains("Exception"), log);
        }

        // While the support drone tutorial, which follows the support drone mission won, leads the
        // player to the base, the landing screen's base upgrade is locked: back on the landing
        // screen from the base, a tap on the lock plays its animation and no screen opens.
        [Fact]
        public void TheLockedBaseUpgradeButtonPlaysItsAnimation()
        {
            NoDialogsLeft();
            Tutorials.DroneTutorialsTests.OnANetwork(); // offline, the no-connection dialog would come up, two fights in
            Play.PlayJobsTests.PlayedToLevelTwo();
            Play.PlayJobsTests.PastTheLevelUp();
            ScreensManager menu = MenuScene();
            Tutorials.DroneTutorialsTests.ClosedTheMenusDialogsUntil(() => TutorialProps.SupportDroneTutorialInProgress);
            Click(menu.BottomBoard.BaseButton.gameObject);
            Opened<BaseCategoriesScreen>(menu);
            Click(menu.BottomBoard.HomeButton.gameObject);
            var landing = Opened<LandingScreen>(menu);
            var animation = landing.BaseUpgradeUnavailableAnimation;
            Assert.False(animation.IsPlaying());

            string log = Logged(() => Click(Button(landing, "BaseUpgradeUnavailable")), () => animation.IsPlaying());
            Assert.True(animation.IsPlaying(), log);
            Assert.IsType<LandingScreen>(menu.GetCurrentScreen());
            Assert.False(log.Contains("Exception"), log);
        }
    }
}
