using System;
using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Tutorials
{
    // The elite tutorial for a player who plays the campaign from the map.
    public class EliteTutorialFromTheMapTests : IDisposable
    {
        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            LeaveTheMenu();
        }

        static EliteModeTutorialState TutorialState { get { return Env.play.rules.gameState.EliteModeTutorialState; } }

        // A player past the support drone tutorial, on a network, plays Mission_003 from the map.
        static ScreensManager WonMission003FromTheMap()
        {
            NoDialogsLeft();
            Play.PlayJobsTests.PlayedToLevelTwo();
            Play.PlayJobsTests.PastTheLevelUp();
            Env.play.CompleteSupportDroneTutorial();
            Frames.RunUntil(() => Env.play.rules.gameState.SupportDroneTutorialCompleted);
            ((Services.CGSOffline)Env.cgs).SaveOfflineGame();
            Started.Program(newGame: false);
            LoadingScreen.HideImmediately();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Menus.MenuJobsTests.PlayedFromItsBriefing(MenuScene(), "Mission_003");
            Play.PlayJobsTests.EndTheLoadedLevel(true);
            Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            return MenuScene();
        }

        // The campaign screen's chapter once the map has laid it out.
        static ChapterRef Chapter(PVECampaignScreen campaign)
        {
            Frames.RunUntil(() => campaign.IsChapterAvailable && !campaign.IsReorganizing, 100);
            return campaign.SelectedChapter;
        }

        // The player taps the mode switcher, which shows.
        static void Switch(PVECampaignScreen campaign)
        {
            var switcher = campaign.ChapterSelectionPanel.ModeSwitcher;
            Assert.True(switcher.gameObject.activeInHierarchy);
            Click(switcher.toggleCollider.gameObject);
        }

        // Mission_003 won from the map brings the player back to the map on chapter_01, and its
        // popups closed, the elite tutorial starts there: the mode switcher shows, and its tap turns
        // the map to the elite chapter; the fight button that the tutorial points at shows the intro
        // mission's briefing, whose fight button plays it. Won, the tutorial has the switcher tapped
        // back to the campaign's chapter, and the map takes taps again: a node shows its briefing.
        [Fact]
        public void AfterMission003WonFromTheMapTheSwitcherLeadsToTheIntroMissionAndBack()
        {
            ScreensManager menu = WonMission003FromTheMap();
            var campaign = Opened<PVECampaignScreen>(menu);
            Assert.Equal("chapter_01", Chapter(campaign).id);
            Assert.Equal(EliteModeTutorialState.NotStarted, TutorialState);
            Click(Menus.MenuJobsTests.Button(Menus.MenuJobsTests.Shown<VIPEventStartedDialog>(), "CloseButton"));
            Click(Menus.MenuJobsTests.Button(Menus.MenuJobsTests.Shown<EarlyUnlockDialog>(), "CloseButton"));
            var play = menu.BottomBoard.PlayButton.GetComponent<Collider>();
            Frames.RunUntil(() => TutorialState == EliteModeTutorialState.RequiredMissionsCompleted && !play.enabled && campaign.IsChapterAvailable, 100);
            Assert.False(play.enabled); // the tutorial's arrow is at the switcher
            Switch(campaign);
            Frames.RunUntil(() => play.enabled, 100); // the tutorial's arrow is at the fight button
            Assert.Equal("Elite_Chapter_1", Chapter(campaign).id);
            Click(menu.BottomBoard.PlayButton);
            Frames.RunUntil(() => campaign.GetComponentInChildren<CampaignScreenSidePanelBriefing>() != null, 100);
            Click(menu.BottomBoard.PlayButton);
            Play.PlayJobsTests.EndTheLoadedLevel(true);
            Assert.Equal("IntroEMT", PrototypeGame.Mission.Ref.id);
            Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();

            menu = MenuScene();
            campaign = Opened<PVECampaignScreen>(menu);
            Frames.RunUntil(() => !menu.BottomBoard.PlayButton.GetComponent<Collider>().enabled && campaign.IsChapterAvailable, 100);
            Switch(campaign);
            Assert.Equal("chapter_01", Chapter(campaign).id);
            Frames.RunUntil(() => TutorialState == EliteModeTutorialState.IntroductionShown, 10);
            Assert.Equal(EliteModeTutorialState.IntroductionShown, TutorialState);
            MissionNodePlate next = null;
            Frames.RunUntil(() => (next = campaign.GetComponentsInChildren<MissionNodePlate>().FirstOrDefault(p => p.CurrentMission?.id == "Mission_004")) != null);
            Frames.RunUntil(() => false, 1); // a node takes taps from its first frame on
            string log = Logged(() => Click(next.gameObject), () => campaign.GetComponentInChildren<CampaignScreenSidePanelBriefing>() != null);
            Assert.NotNull(campaign.GetComponentInChildren<CampaignScreenSidePanelBriefing>());
            Assert.DoesNotContain("Exception", log);
        }
    }
}
