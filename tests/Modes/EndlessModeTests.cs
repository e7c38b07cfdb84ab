using System;
using Tests.Menus;
using Tests.Play;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.EndlessMode;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using static Tests.Gameplay.ObjectiveSuccessTests;

namespace Tests.Modes
{
    // The endless mode on the started program, through the calls that its campaign side panel and
    // the gameplay make.
    public class EndlessModeTests : IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        internal static PlayRules Rules { get { return Env.play.rules; } }
        static long Amount(string currency) { return Rules.GetCurrencyRules().GetCurrencyAmount(currency); }

        // The campaign screen on the menu, once its map is laid out and takes taps; the player closes
        // the popups that it puts up as it opens (the offers that the won mission brings).
        internal static PVECampaignScreen Campaign(ScreensManager menu)
        {
            PVECampaignScreen campaign = null;
            Frames.RunUntil(() => (campaign = menu.GetCurrentScreen() as PVECampaignScreen) != null && menu.IsSwitchEnabled
                && !campaign.IsReorganizing && !campaign.Blocker.activeSelf, 300);
            Assert.False(campaign.Blocker.activeSelf);
            foreach (var popup in Resources.FindObjectsOfTypeAll<ModalDialogContent>()) popup.Destroy();
            return campaign;
        }

        // The bottom board's play button.
        internal static void PlayTapped()
        {
            ScreensManager.Instance.BottomBoard.PlayButton.SendMessage("OnClick");
        }

        // The run starts from the panel; the level loader's scene comes up and puts the gameplay in,
        // whose controller makes the run's endless controller, and the loaded level takes its loading
        // screen down (scenes are not written: the scene's calls are made here).
        static EndlessModeController RunStarted(Action start)
        {
            float asked = Time.time;
            start();
            Frames.RunUntil(() => Application.loadedLevelName == "LevelLoader" && Time.time - Time.timeSinceLevelLoad > asked, 300);
            LevelLoader.PrepareGameplay();
            LoadingScreen.HideImmediately();
            Frames.RunUntil(() => GameplayController.Present && GameplayController.PlayerController != null, 100);
            return GameplayController.EndlessModeController;
        }

        static void KillEnemies(int count)
        {
            for (int i = 0; i < count; i++) Kill(Enemy("drone_minion"));
        }

        // The scene's trigger at the floor's exit.
        static void FloorCleared()
        {
            GameMessenger.Get<MessageCheckPointTriggered>().Send();
        }

        // The player taps on past the checkpoint's result that the run opened.
        static void TapNext()
        {
            ResultCheckpointDialog[] open = Resources.FindObjectsOfTypeAll<ResultCheckpointDialog>();
            var dialog = open[open.Length - 1];
            MenuScreensTests.Click(MenuJobsTests.Button(dialog, "NextButton"));
            Frames.RunUntil(() => dialog == null, 100);
            Assert.True(dialog == null);
        }

        // The player taps on past the last dialog of the mission's end, and the gameplay loads the
        // menu, whose screens take the loading screen down.
        static void OnToTheMenu(ModalDialogContent dialog, Action tap)
        {
            tap();
            Frames.RunUntil(() => Application.loadedLevelName == "Menu");
            Assert.Equal("Menu", Application.loadedLevelName);
            Assert.True(dialog == null);
            LoadingScreen.HideImmediately();
        }

        // A mission is won as the briefing's fight button plays it, and its result left for the menu.
        internal static void Win(string missionId)
        {
            var result = PlayJobsTests.Play(missionId, true);
            OnToTheMenu(result, () => MenuScreensTests.Click(result.ClaimButton));
        }

        // The player dies and the gameplay finishes the run with the mission's result, as its
        // FinishLevel does; the player leaves the result for the menu.
        static void DieAndLeave(EndlessModeController run)
        {
            GameMessenger.Get<MessagePlayer>().Send(MessagePlayer.Type.Died);
            run.FinishMission(GameplayController.CurrentMissionResult);
            Assert.Equal(ObjectiveResult.PlayerDied, GameplayController.ObjectiveController.Objective.Result);
            ResultCheckpointDialog[] open = Resources.FindObjectsOfTypeAll<ResultCheckpointDialog>();
            OnToTheMenu(open[open.Length - 1], TapNext);
        }

        // The campaign is played in order: Mission_001, Mission_002 past its level-up, and the repeatable
        // Mission_003, whose node stays up beside that of Mission_004, next after it. The map shows the
        // completion and ends its sequence, so the landing screen's endless button opens the endless
        // pin's side panel; a tap on Mission_004's node shows its briefing, whose play starts it.
        [Fact]
        public void TheCampaignGoesOnFromMission003WonToMission004()
        {
            MenuScreensTests.StartedPastTheTutorial();
            Win("Mission_001");
            PlayJobsTests.PastTheSupportDroneMissionsRewards(PlayJobsTests.Play("Mission_002", true));
            PlayJobsTests.PastTheLevelUp();
            Win("Mission_003");
            ScreensManager menu = MenuScreensTests.MenuScene();
            MenuScreensTests.Click(((LandingScreen)menu.GetCurrentScreen()).EndlessModeButton.gameObject);
            var campaign = Campaign(menu);
            Assert.False(campaign.IsReorganizing);
            Assert.IsType<CampaignScreenSidePanelEndlessMode>(campaign.CurrentSidePanel);
            var node = Array.Find(campaign.GetComponentsInChildren<MissionNodePlate>(), p => p.CurrentMission.id == "Mission_004");
            MenuScreensTests.Click(node.gameObject);
            CampaignScreenSidePanelBriefing briefing = null;
            Frames.RunUntil(() => (briefing = campaign.GetComponentInChildren<CampaignScreenSidePanelBriefing>()) != null);
            MenuScreensTests.Click(briefing.transform.Find("PlayButton").gameObject);
            Frames.RunUntil(() => Application.loadedLevelName == "LevelLoader");
            Assert.Equal("Mission_004", PrototypeGame.Mission.Ref.id);
        }

        // The player bought no weapon: the floors' enemy tier comes from the new game's starter assault.
        // The landing screen's endless button finds the endless mission once the mission before it is
        // won, and opens the campaign on its pin's side panel, which lists the score's rewards. The
        // bottom board's play offers the ticket of floor 5, not for sale yet, and a second play starts
        // from the bottom: the run scores its kills and combos by floor, its enemies at the floor's
        // tier, reaches the checkpoint of floor 5, which pays the score's reward, and ends in the
        // player's death. Back on the campaign the player taps the endless pin; the ticket, now for
        // sale, is bought with that reward, and the second run starts on floor 6 from the
        // checkpoint's score.
        [Fact]
        public void AnEndlessRunReachesItsCheckpointAndTheNextStartsWithItsTicket()
        {
            MenuScreensTests.StartedPastTheTutorial();
            Assert.Null(StoreUtils.GetEndlessMissionFromChapter());
            Win("Mission_003");
            ScreensManager menu = MenuScreensTests.MenuScene();
            ((LandingScreen)menu.GetCurrentScreen()).EndlessModeButton.SendMessage("OnClick");
            var panel = (CampaignScreenSidePanelEndlessMode)Campaign(menu).CurrentSidePanel;
            PlayTapped();
            var plate = panel.ticketsGrid.GetComponentInChildren<BuyTicketPlate>();
            Assert.False(plate.buyButton.activeSelf);
            Assert.Equal(2, panel.rewards.uiGrid.transform.childCount); // the score's reward and the chase's
            long tc = Amount("tc");
            var run = RunStarted(PlayTapped);
            Assert.Equal("Mission_endless", Rules.gameState.ActiveMissionID);
            Assert.Equal(1, run.EnemyLevel);
            KillEnemies(3);
            Assert.Equal(10 + 12 + 14, run.Score);
            Assert.Equal(2, run.Combo);
            for (int floor = 1; floor < 5; floor++) FloorCleared();
            KillEnemies(3);
            Assert.Equal(36 + 3 * 28, run.Score);
            FloorCleared();
            Assert.Equal(120, Rules.gameState.endlessModeHiScore);
            Assert.Equal(tc + 50, Amount("tc"));
            TapNext();
            Assert.Equal(6, run.Floor);
            DieAndLeave(run);

            var campaign = Campaign(MenuScreensTests.MenuScene());
            MenuScreensTests.Click(Array.Find(campaign.GetComponentsInChildren<MissionNodePlate>(), p => p.CurrentMission.mission_type == MissionType.endless).gameObject);
            panel = (CampaignScreenSidePanelEndlessMode)campaign.CurrentSidePanel;
            PlayTapped();
            plate = panel.ticketsGrid.GetComponentInChildren<BuyTicketPlate>();
            Assert.True(plate.buyButton.activeSelf);
            Frames.RunUntil(() => false, 1); // the plate's button takes clicks from its first frame on
            run = RunStarted(() => MenuScreensTests.Click(plate.buyButton));
            Assert.Equal(6, run.Floor);
            Assert.Equal(120, run.Score);
            Assert.Equal(23, run.EnemyLevel);
            Assert.Equal(tc + 50 - 20 + 50, Amount("tc"));
            KillEnemies(1);
            Assert.Equal(140, run.Score);
            DieAndLeave(run);
        }

        // A run started from the endless pin's panel, whose room's spawn brings a unit of the class
        // on each floor: past floor 1's checkpoint the player comes into floor 2's room, at the
        // floor's level 6, where the unit once born is looked at; nothing is thrown on the way.
        static void OnTheSecondFloor<T>(string enemyClass, Action<T> born) where T : Unit
        {
            MenuScreensTests.StartedPastTheTutorial();
            Win("Mission_003");
            ScreensManager menu = MenuScreensTests.MenuScene();
            ((LandingScreen)menu.GetCurrentScreen()).EndlessModeButton.SendMessage("OnClick");
            Campaign(menu);
            PlayTapped();
            Gameplay.MissionEndTests.HUDHoldsItsTutorialLayer = true; // its contextual tutorials' buttons
            T unit = null;
            string log = MenuScreensTests.Logged(() =>
            {
                PlayTapped();
                Gameplay.MissionEndTests.Loaded(room => Gameplay.EnemyRocketTests.SpawnsOnActivation(room, enemyClass, out _));
                Assert.Equal(1, GameplayController.EndlessModeController.Floor);
                FloorCleared();
                Frames.RunUntil(() => (unit = UnityEngine.Object.FindObjectOfType<T>()) != null, 100);
                Assert.Equal(6, GameplayController.EndlessModeController.EnemyLevel);
                born(unit);
            });
            Assert.False(log.Contains("Exception"), log);
        }

        // Floor 2's spawn of the class robot brings a guard of the rows (at most level 2, as
        // endless_enemy_max_level gives), boosted to the floor's level 6: born with its row's hp
        // times 1 + (6 - 2) x 0.1, so the weapon's first shot leaves him standing.
        [Fact]
        public void TheNextFloorsGuardIsBornWithItsRowsHealthBoostedToTheFloorsLevel()
        {
            OnTheSecondFloor<BaseAIUnit>("robot", guard =>
            {
                Assert.Equal(guard.GetConfigRef().health * 1.4f, guard.destructible.hp, 3);
                Assert.True(guard.destructible.hp > 0f);
                var weapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
                Frames.RunUntil(() => false, 15);
                WeaponDamageTests.Shot(weapon, guard.destructible, 10f, guard.transform.position);
                Assert.Equal(guard.GetConfigRef().health * 1.4f - weapon.singleBulletDamage, guard.destructible.hp, 3);
                Assert.True(guard.destructible.enabled);
            });
        }

        // Floor 2's spawn of the class drone_rocket brings the rocket drone, boosted the same way:
        // born with its row's health times 1.4, not its prefab's.
        [Fact]
        public void TheNextFloorsDroneIsBornWithItsRowsHealthBoostedToTheFloorsLevel()
        {
            OnTheSecondFloor<Zenmetor.ContractKiller3.Drone.Drone>("drone_rocket", drone =>
            {
                Assert.Equal("drone_rocketeer", drone.GetConfigRef().id);
                Assert.Equal(drone.GetConfigRef().health * 1.4f, drone.destructible.hp, 3);
            });
        }

        // An elite mission's drone takes its row's elite health: the drone minion that the room's
        // spawn brings into the first elite mission as the player comes in is born with its
        // health_elite, not dead.
        [Fact]
        public void AnEliteMissionsDroneIsBornWithItsRowsEliteHealth()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            Gameplay.MissionEndTests.HUDHoldsItsTutorialLayer = true; // its contextual tutorials' buttons
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("1EMT"));
            PrototypeGame.Start();
            Gameplay.MissionEndTests.Loaded();
            GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
            Frames.RunUntil(() => UnityEngine.Object.FindObjectOfType<Zenmetor.ContractKiller3.Drone.Drone>() != null, 100);
            var drone = Enemy("drone_minion");
            Assert.True(drone.IsElite && drone.roomBehaviour.CurrentRoom != null);
            Assert.Equal(drone.GetConfigRef().health_elite, drone.destructible.hp);
            Assert.True(drone.destructible.hp > 0f);
        }
    }
}
