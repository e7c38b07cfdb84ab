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
