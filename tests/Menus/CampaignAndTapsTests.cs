using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using static Tests.Menus.MenuScreensTests;
using static Tests.Menus.MenuJobsTests;

namespace Tests.Menus
{
    // The campaign map on a network and the taps that reach their handlers through their prefabs:
    // the chapter overlay's early unlock, leaderboard rows, the landing screen's traps information and
    // the base upgrade's lock.
    public class CampaignAndTapsTests : System.IDisposable
    {
        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            LeaveTheMenu();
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
    }
}
