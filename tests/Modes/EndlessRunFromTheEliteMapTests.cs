using System;
using System.Linq;
using Tests.Gameplay;
using Tests.Play;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Modes
{
    // An endless run after the elite tutorial's introduction, as a new player comes to it.
    public class EndlessRunFromTheEliteMapTests : IDisposable
    {
        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            LeaveTheMenu();
        }

        // Past the intro mission the player turns the map to the elite chapter, wins a duel found
        // from the PvP screens and, from the landing screen's endless button, starts an endless run
        // from the bottom. In its level the player dies; the run's result taps on to the map, which
        // opens on the endless mission's chapter, with nothing thrown from the run's start on.
        [Fact]
        public void AfterADuelTheEndlessRunStartedFromTheLandingScreenLeadsBackToTheMap()
        {
            var campaign = Tutorials.EliteTutorialFromTheMapTests.IntroMissionPlayedAfterMission003WonFromTheMap();
            ScreensManager menu = ScreensManager.Instance;
            EliteModeTests.Switch(campaign);
            Assert.Equal("Elite_Chapter_1", EliteModeTests.Chapter(campaign).id);
            PlayJobsTests.Attack(PlayJobsTests.FindOpponent(menu, false));
            PlayJobsTests.EndTheLoadedLevel(true);
            MissionEndTests.Ended<ResultPVPDialog>();
            PlayJobsTests.TapPastTheResult<ResultPVPDialog>();
            menu = MenuScene();
            Click(menu.BottomBoard.HomeButton.gameObject);
            Click(Opened<LandingScreen>(menu).EndlessModeButton.gameObject);
            Assert.IsType<CampaignScreenSidePanelEndlessMode>(EndlessModeTests.Campaign(menu).CurrentSidePanel);

            MissionEndTests.HUDHoldsItsTutorialLayer = true;
            string log = Logged(() =>
            {
                EndlessModeTests.PlayTapped();
                EndlessModeTests.PlayTapped();
                MissionEndTests.Loaded();
                Assert.Equal("Mission_endless", PrototypeGame.Mission.Ref.id);
                GameMessenger.Get<MessageCheckPointTriggered>().Send();
                Frames.RunUntil(() => false, 2 * 30); // the run's first seconds
                MissionEndTests.Hit(GameplayController.PlayerController.Protagonist, 100000f, ObjectiveSuccessTests.Enemy("drone_minion"));
                Frames.RunUntil(() => Resources.FindObjectsOfTypeAll<ResultCheckpointDialog>().Any());
                PlayJobsTests.TapOnToTheMenu<ResultCheckpointDialog>("NextButton");
                menu = MenuScene();
            }, () => menu.GetCurrentScreen() is PVECampaignScreen map && menu.IsSwitchEnabled && map.IsChapterAvailable);
            Assert.Equal("chapter_01", ((PVECampaignScreen)menu.GetCurrentScreen()).SelectedChapter.id);
            Assert.DoesNotMatch("(?m)^Exception:", log);
        }
    }
}
