using System;
using Tests.Gameplay;
using Tests.Menus;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Play
{
    // A fight's clock on the started program: the countdown that the gameplay's start sets from the
    // mission's row (a duel's from the common row), which the HUD shows and which loses the fight
    // once no time is left.
    public class FightTimerTests : IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        // The seconds left on the fight's clock.
        static int TimeLeft()
        {
            return UnityEngine.Object.FindObjectOfType<MissionTimer>().TimeLeft();
        }

        // The player starts a contextual tutorial's mission as the briefing's fight button does, taps
        // past its intro and fights for 11 s before he kills the boss: 10 s or more on the clock.
        static ResultPVEDialog WonTenSecondsIn(string missionId)
        {
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>(missionId));
            PrototypeGame.Start();
            PlayJobsTests.EndTheLoadedLevel(true, hint: true, seconds: 11);
            Assert.InRange(TimeLeft(), 1, 300 - 10);
            return MissionEndTests.Ended<ResultPVEDialog>();
        }

        // Mission_004 and then the chapter's boss, each with its tutorial's intro tapped past, are
        // fought for 10 s or more before the player kills the boss: both are won.
        [Fact]
        public void Mission004AndTheChaptersBossAreWonTenSecondsIntoTheFight()
        {
            PlayJobsTests.StartedPastTheTutorial();
            var won = WonTenSecondsIn("Mission_004");
            Assert.True(won.Eliminated.activeSelf);
            ContextualTutorialsTests.OnToTheMenu(won);

            Assert.True(WonTenSecondsIn("Mission_boss_01").Eliminated.activeSelf);
            Assert.True(Env.play.rules.IsMissionCompleted("Mission_004"));
            Assert.True(Env.play.rules.IsMissionCompleted("Mission_boss_01"));
        }

        // The player starts Mission_001 again and leaves it alone: the timer's label, which the HUD's
        // scene holds, shows the mission's 5 minutes counting down to its last second, and then the
        // fight is lost by the timer, with no kill, to its result.
        [Fact]
        public void AMissionLeftAlonePastItsTimeIsLostByTheTimerAsTheHUDCountsDown()
        {
            PlayJobsTests.StartedPastTheTutorial();
            MissionEndTests.HUDHoldsItsTutorialLayer = true;
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_001"));
            PrototypeGame.Start();
            MissionEndTests.Loaded();
            GameMessenger.Get<MessageCheckPointTriggered>().Send();
            var shown = Assert.Single(Resources.FindObjectsOfTypeAll<MissionTimerInfo>()).Timer.Label;
            Frames.RunUntil(() => shown.nonLocalizedText == "04:59", 60); // the fight starts half a second after the load
            Frames.RunUntil(() => false, 10 * 30);
            Assert.Equal("04:49", shown.nonLocalizedText);
            Frames.RunUntil(() => false, 288 * 30);
            Assert.Equal("00:01", shown.nonLocalizedText);
            Assert.Equal(ObjectiveResult.None, GameplayController.ObjectiveController.Objective.Result);

            Frames.RunUntil(() => GameplayController.ObjectiveController.Objective.Result != ObjectiveResult.None, 30);
            Assert.Equal(ObjectiveResult.TimerExpired, GameplayController.ObjectiveController.Objective.Result);
            Assert.Equal("00:01", shown.nonLocalizedText);
            var result = MissionEndTests.Ended<ResultPVEDialog>();
            Assert.True(result.NotEliminated.activeSelf);
            PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
        }

        // A duel found from the PvP screens and started by the matchup screen's attack button is
        // fought for 11 s, 10 s or more on its clock, before the player kills its boss: it is won and
        // pays its victory points.
        [Fact]
        public void ADuelIsWonTenSecondsIntoTheFight()
        {
            MenuScreensTests.StartedPastTheTutorial();
            PlayJobsTests.Attack(PlayJobsTests.FindOpponent(MenuScreensTests.MenuScene(), true));
            PlayJobsTests.EndTheLoadedLevel(true, seconds: 11);
            Assert.True(PrototypeGame.Mission.IsPVP);
            Assert.InRange(TimeLeft(), 1, 300 - 10);
            MissionEndTests.Ended<ResultPVPDialog>();
            Assert.Equal(10, Env.play.rules.gameState.pvpWinPoints);
        }
    }
}
