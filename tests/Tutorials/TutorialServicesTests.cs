using System.Linq;
using Services;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using static Tests.Menus.MenuScreensTests;
using static Tests.Tutorials.DroneTutorialsTests;

namespace Tests.Tutorials
{
    public class TutorialServicesTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        // The started program on a new game: Env starts every tutorial service, and the main tutorial
        // continues from its saved first step, which is done at once and hands on to the first mission,
        // whose step the game state saves.
        [Fact]
        public void TheStartedProgramRunsTheTutorialsAndTheFirstStepAdvances()
        {
            Started.Program();
            Assert.True(Env.flags.Has(EnvFlags.GameStarted));
            var services = new Service[] { Env.tutorial, Env.eliteModeTutorial, Env.mduTutorial,
                Env.droneTutorial, Env.supportDroneTutorial, Env.contextualTutorial };
            foreach (var service in services)
                Assert.Equal(SrvState.Running, service.srvState);

            Frames.RunUntil(() => Env.tutorial.CurrentStepType != typeof(TutorialStep_Start));
            Assert.Equal(typeof(TutorialStep_Mission_001), Env.tutorial.CurrentStepType);
            Assert.Equal(TutorialData.Step.Mission_001, TutorialProps.CurrentStep);

            // The mission step waits for its level: loading it is not enough, the step completes
            // when the level's loader reports it loaded, and the tutorial goes on to the first hint.
            float started = Time.time;
            Frames.RunUntil(() => Time.time - Time.timeSinceLevelLoad > started);
            Assert.Equal(typeof(TutorialStep_Mission_001), Env.tutorial.CurrentStepType);
            GameMessenger.Get<LevelLoadedMessage>().Send();
            Frames.RunUntil(() => Env.tutorial.CurrentStepType != typeof(TutorialStep_Mission_001));
            Assert.Equal(typeof(TutorialStep_ShowHands), Env.tutorial.CurrentStepType);
        }

        // A new game's tutorial plays Mission_001, won; its in-mission steps need the HUD scene, so
        // the game resumes where the tutorial saves its step after that mission. The menu opens the
        // campaign, whose Mission_002 asks for a stronger assault than the starter: its side panel's
        // store button, pointed at after the story dialog, opens the store on the tutorial's assault,
        // whose buy button alone takes taps (the back button none); the buy pays for the rifle and
        // equips it in the starter's place, the story dialog and the back button lead back to the
        // campaign, where Mission_002's briefing now starts the tutorial's next mission.
        [Fact]
        public void TheMainTutorialBuysItsAssaultInTheStoreAfterTheFirstMission()
        {
            NoDialogsLeft();
            Started.Program();
            Play.PlayJobsTests.EndTheLoadedLevel(true);
            Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            Env.play.SetTutorialStep(TutorialData.Step.After_Mission_001, true);
            ((CGSOffline)Env.cgs).SaveOfflineGame();
            Started.Program(newGame: false);
            Assert.True(Env.play.rules.IsMissionCompleted("Mission_001"));
            ScreensManager menu = MenuScene();
            var campaign = Opened<PVECampaignScreen>(menu);
            MissionNodePlate node = null;
            Frames.RunUntil(() => !campaign.Blocker.activeSelf && (node = campaign.GetComponentsInChildren<MissionNodePlate>().FirstOrDefault(p => p.CurrentMission?.id == "Mission_002")) != null);
            Frames.RunUntil(() => false, 5); // in the tutorial a node takes taps from its fifth frame on
            Tap(node.gameObject, () => Object.FindObjectOfType<StoryDialog>() != null);
            var panel = (CampaignScreenSidePanelWeaponLock)campaign.CurrentSidePanel;
            Tap(Object.FindObjectOfType<StoryDialog>().transform.Find("Button").gameObject, () => Object.FindObjectOfType<StoryDialog>() == null);
            Tap(panel.Button.gameObject, () => menu.GetCurrentScreen() is StoreScreen);

            Frames.RunUntil(() => Element(TutorialElements.ItemType.SCBuy)?.GetComponent<Collider>().enabled == true);
            var page = menu.GetCurrentScreen().GetComponentInChildren<StoreScreenContentWeapon>();
            Assert.Equal("weapon_rifle", (string)page.ItemRef.item_id);
            Click(menu.TopBoard.BackButton);
            Frames.RunUntil(() => false, 30);
            Assert.IsType<StoreScreen>(menu.GetCurrentScreen());
            Tap(Element(TutorialElements.ItemType.SCBuy), () => Object.FindObjectOfType<StoryDialog>() != null);
            Tap(Object.FindObjectOfType<StoryDialog>().transform.Find("Button").gameObject, () => Object.FindObjectOfType<StoryDialog>() == null);
            Tap(menu.TopBoard.BackButton, () => menu.GetCurrentScreen() is PVECampaignScreen);
            Assert.Equal(TutorialData.Step.After_Mission_001_WithAssault, TutorialProps.CurrentStep);
            Assert.Contains("weapon_rifle", Env.play.rules.gameState.Inventory.GetEquippedWeaponIds());
            Assert.DoesNotContain("weapon_assault_starter", Env.play.rules.gameState.Inventory.GetEquippedWeaponIds());
            Assert.Equal(1100 - 200, Env.play.rules.GetCurrencyRules().GetCurrencyAmount("sc"));

            CampaignScreenSidePanelBriefing briefing = null;
            Frames.RunUntil(() => (briefing = Object.FindObjectOfType<CampaignScreenSidePanelBriefing>()) != null);
            Tap(briefing.transform.Find("PlayButton").gameObject, () => TutorialProps.CurrentStep == TutorialData.Step.Mission_002);
            Frames.RunUntil(() => Application.loadedLevelName == "LevelLoader");
            Assert.Equal("Mission_002", (string)PrototypeGame.Mission.Ref.id);
        }
    }
}
