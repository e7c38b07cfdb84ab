using System;
using System.Reflection;
using Services;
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
    // the gameplay scene make.
    public class EndlessModeTests : IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        internal static PlayRules Rules { get { return Env.play.rules; } }
        static long Amount(string currency) { return Rules.GetCurrencyRules().GetCurrencyAmount(currency); }

        // A player past the main tutorial: its last step is saved and the program started again on it.
        internal static void StartedPastTheTutorial()
        {
            Started.Program();
            Env.play.SetTutorialStep(TutorialData.Step.Completed, true);
            ((CGSOffline)Env.cgs).SaveOfflineGame();
            Started.Program(newGame: false);
        }

        // A mission is started from the menu (whose load ends by taking down its loading screen) as its
        // panel starts it; its level loads, and the loading screen that led into it is taken down, as
        // the mission's scene does.
        internal static void Play(MissionRef mission, TicketRef ticket = null)
        {
            LoadingScreen.HideImmediately();
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(mission);
            PrototypeGame.Mission.ticket = ticket;
            float started = Time.time;
            PrototypeGame.Start();
            Frames.RunUntil(() => Time.time - Time.timeSinceLevelLoad > started, 200);
            Assert.True(Time.time - Time.timeSinceLevelLoad > started);
            LoadingScreen.HideImmediately();
        }

        // The gameplay scene's root as its controller loads it (the scene is not written, so its
        // controller never starts, and what it makes for the mission is made here as it makes it).
        internal static GameplayController Scene(EndlessModeController endless = null)
        {
            var controller = new GameObject("gameplay").AddComponent<GameplayController>();
            controller.enabled = false;
            Set(controller, "_objectiveController", controller.gameObject.AddComponent<ObjectiveController>());
            if (endless != null) Set(controller, "_endlessModeController", endless);
            return controller;
        }

        static void Set(GameplayController controller, string field, object value)
        {
            typeof(GameplayController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, value);
        }

        static EndlessModeController EndlessScene()
        {
            var endless = new EndlessModeController();
            endless.SetLastHighScore(Rules.gameState.endlessModeHiScore);
            Scene(endless);
            return endless;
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

        static void TapNext<T>() where T : ModalDialogContent
        {
            T[] open = Resources.FindObjectsOfTypeAll<T>();
            T dialog = open[open.Length - 1]; // the one just opened
            dialog.SendMessage("OnNextTapped");
            Frames.RunUntil(() => dialog == null, 100);
            Assert.True(dialog == null);
        }

        // The player dies; the gameplay finishes the run with the mission's result, and the player
        // leaves the result for the menu's load.
        static void DieAndLeave(EndlessModeController run)
        {
            GameMessenger.Get<MessagePlayer>().Send(MessagePlayer.Type.Died);
            run.FinishMission(GameplayController.CurrentMissionResult);
            Assert.Equal(ObjectiveResult.PlayerDied, GameplayController.ObjectiveController.Objective.Result);
            Leave<ResultCheckpointDialog>();
        }

        // The result's next puts up the loading screen of the menu's load, which clears the scene.
        internal static void Leave<T>() where T : ModalDialogContent
        {
            TapNext<T>();
            Assert.True(LoadingScreen.Present);
            UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType<GameplayController>().gameObject);
            LoadingScreen.HideImmediately();
        }

        // The landing's redirect finds the endless mission once the mission before it is won. A first
        // run from the bottom scores its kills and combos by floor, reaches the checkpoint of floor 5,
        // which pays the score's reward, and ends in the player's death. The ticket of floor 5, not
        // for sale before, is bought with that reward: the second run starts on floor 6 from the
        // checkpoint's score.
        [Fact]
        public void AnEndlessRunReachesItsCheckpointAndTheNextStartsWithItsTicket()
        {
            StartedPastTheTutorial();
            Env.play.BuyWeapon(Env.play.reference.Get<StoreItemRef>("store_weapon_rifle"), "sc", 200, false);
            Assert.Null(StoreUtils.GetEndlessMissionFromChapter());
            Play(Env.play.reference.Get<MissionRef>("Mission_003"));
            Scene();
            Env.play.FinishMission(new MissionResult { win = true });
            Leave<ResultPVEDialog>();
            MissionRef mission = StoreUtils.GetEndlessMissionFromChapter();
            Assert.Equal("Mission_endless", (string)mission.id);
            TicketRef ticket = Rules.GetEndlessModeRules().GetModeRef().tickets[0];
            var plate = BuyTicketPlate.Create(ticket, BuyTicketPlate.Type.Gold, null);
            plate.Init(Rules.gameState.endlessModeHiScorePerFloor);
            Assert.False(plate.buyButton.activeSelf);

            long tc = Amount("tc");
            Play(mission);
            var run = EndlessScene();
            KillEnemies(3);
            Assert.Equal(10 + 12 + 14, run.Score);
            Assert.Equal(2, run.Combo);
            for (int floor = 1; floor < 5; floor++) FloorCleared();
            KillEnemies(3);
            Assert.Equal(36 + 3 * 28, run.Score);
            FloorCleared();
            Assert.Equal(120, Rules.gameState.endlessModeHiScore);
            Assert.Equal(tc + 50, Amount("tc"));
            TapNext<ResultCheckpointDialog>();
            Assert.Equal(6, run.Floor);
            DieAndLeave(run);

            plate.Init(Rules.gameState.endlessModeHiScorePerFloor);
            Assert.True(plate.buyButton.activeSelf);
            Play(mission, ticket);
            run = EndlessScene();
            Assert.Equal(6, run.Floor);
            Assert.Equal(120, run.Score);
            Assert.Equal(tc + 50 - 20 + 50, Amount("tc"));
            KillEnemies(1);
            Assert.Equal(140, run.Score);
            DieAndLeave(run);
        }
    }
}
