using System;
using Tests.Gameplay;
using Tests.Menus;
using Tests.Social;
using Xunit;
using Zenmetor.ContractKiller3;

namespace Tests.Play
{
    // The contextual tutorials that a fight's start runs, on the started program, the HUD's scene
    // holding the tutorial's layer of the HUD.
    public class ContextualTutorialsTests : IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        // A duel, found and started from the PvP screens, is no tutorial's mission: it plays to its
        // result with no tutorial shown and nothing thrown. The zoom tutorial's mission, Mission_004,
        // shows its intro, tapped past, and the tutorial runs; won, its replay shows it no more.
        [Fact]
        public void ADuelShowsNoTutorialAndTheZoomTutorialShowsInItsMissionOnce()
        {
            MenuScreensTests.StartedPastTheTutorial();
            MissionEndTests.HUDHoldsItsTutorialLayer = true;
            string log = MenuScreensTests.Logged(() =>
            {
                PlayJobsTests.Attack(PlayJobsTests.FindOpponent(MenuScreensTests.MenuScene(), true));
                PlayJobsTests.EndTheLoadedLevel(true);
                Assert.True(PrototypeGame.Mission.IsPVP);
                MissionEndTests.Ended<ResultPVPDialog>();
            });
            Assert.Null(Env.contextualTutorial.GetActiveTutorial());
            Assert.Null(UnityEngine.Object.FindObjectOfType<StoryDialog>());
            Assert.DoesNotMatch("(?m)^Exception:", log);
            PlayJobsTests.TapPastTheResult<ResultPVPDialog>();

            var won = PlayJobsTests.Play("Mission_004", true, hint: true);
            Assert.IsType<ContextualTutorialStep_Zoom>(Env.contextualTutorial.GetActiveTutorial());
            OnToTheMenu(won);
            won = PlayJobsTests.Play("Mission_004", true);
            Assert.Null(Env.contextualTutorial.GetActiveTutorial());
            OnToTheMenu(won);
        }

        // A player past the tutorial fights Mission_001, with no medkit. Seconds pass, and the minion's
        // shots wound him to half his health: no medkit comes. Wounded on below the
        // tutorial_medkit_low_health share (0.3), the medkit tutorial gives him its medkit, tells him
        // to heal and points at the HUD's medkit button, with nothing thrown.
        [Fact]
        public void TheMedkitTutorialGivesItsMedkitAtLowHealth()
        {
            PlayJobsTests.StartedPastTheTutorial();
            MissionEndTests.HUDHoldsItsTutorialLayer = true;
            var inventory = Env.play.rules.gameState.Inventory;
            string log = MenuScreensTests.Logged(() =>
            {
                PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<Zenmetor.ContractKiller3.Model.MissionRef>("Mission_001"));
                PrototypeGame.Start();
                MissionEndTests.Loaded();
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                Frames.RunUntil(() => false, 60);
                var player = GameplayController.PlayerController.Protagonist.destructible;
                var minion = ObjectiveSuccessTests.Enemy("drone_minion");
                MissionEndTests.Hit(player, player.maxHP / 2, minion);
                Frames.RunUntil(() => false, 30);
                Assert.Equal(0, inventory.GetCountableItemCount("medkit"));
                Assert.Null(Env.contextualTutorial.GetActiveTutorial());

                MissionEndTests.Hit(player, player.hp - player.maxHP / 4, minion);
                Frames.RunUntil(() => inventory.GetCountableItemCount("medkit") > 0, 30);
            });
            Assert.DoesNotMatch("(?m)^Exception:", log);
            Assert.Equal(1, inventory.GetCountableItemCount("medkit"));
            Assert.IsType<ContextualTutorialStep_Medkit>(Env.contextualTutorial.GetActiveTutorial());
            LabelLocalization message = UnityEngine.Object.FindObjectOfType<TutorialHUD>().Message.Label;
            Frames.RunUntil(() => message.nonLocalizedText == "LID_USE_MEDKIT_TO_HEAL_YOUR_SELF"); // after the mission's objective
            Assert.Equal("LID_USE_MEDKIT_TO_HEAL_YOUR_SELF", message.nonLocalizedText);
            Assert.True(GameplayController.isGameplayActive);
        }

        // The won mission's result and its drops are claimed, and the menu loads: the HUD goes, and
        // with it the tutorials that ran on it.
        internal static void OnToTheMenu(ResultPVEDialog won)
        {
            MenuScreensTests.Click(won.ClaimButton);
            Frames.RunUntil(() => UnityEngine.Object.FindObjectOfType<DropDialog>() != null, 100);
            PlayJobsTests.TapOnToTheMenu<DropDialog>("ButtonClaim");
        }
    }
}
