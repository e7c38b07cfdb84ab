using System;
using System.Linq;
using Tests.Gameplay;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

namespace Tests.Menus
{
    // The HUD's pause dialog, opened by the pause input during a mission and used through clicks.
    public class PauseDialogTests : IDisposable
    {
        static GameObject hud;

        public void Dispose()
        {
            UnityEngine.Object.DestroyImmediate(hud);
            Started.Stop();
        }

        // A player past the tutorial plays the repeatable mission, whose HUD holds the pause handler;
        // the handler's first frame makes the dialog, hidden.
        static PauseDialog MissionWithTheHUD()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<Zenmetor.ContractKiller3.Model.MissionRef>("Mission_003"));
            PrototypeGame.Start();
            MissionEndTests.Loaded();
            hud = new GameObject("HUD");
            hud.AddComponent<PauseHandler>();
            Frames.RunUntil(() => false, 1);
            PauseDialog dialog = Resources.FindObjectsOfTypeAll<PauseDialog>().FirstOrDefault(d => d.Parent != null);
            Assert.NotNull(dialog);
            Assert.False(dialog.IsVisible());
            return dialog;
        }

        static void Paused(PauseDialog dialog)
        {
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Pause, true);
            Assert.True(dialog.IsVisible());
            Assert.True(Env.pauseMenuShowing);
            Assert.Equal(0f, Time.timeScale);
        }

        // The pause input stops time and shows the dialog; its resume button hides it and lets time
        // run again, and a second pause shows it again (and its resume closes it again).
        [Fact]
        public void ThePauseDialogsResumeButtonGoesOnWithTheMission()
        {
            PauseDialog dialog = MissionWithTheHUD();
            Paused(dialog);
            MenuScreensTests.Click(dialog.transform.Find("ButtonResume").gameObject);
            Frames.RunUntil(() => false, 1);
            Assert.False(dialog.IsVisible());
            Assert.False(Env.pauseMenuShowing);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(GameplayController.isGameplayActive);
            Paused(dialog);
            MenuScreensTests.Click(dialog.transform.Find("ButtonResume").gameObject);
            Assert.Equal(1f, Time.timeScale);
        }

        // The dialog's forfeit button asks first: no keeps the mission paused, yes loses it.
        [Fact]
        public void ThePauseDialogsForfeitConfirmedLosesTheMission()
        {
            PauseDialog dialog = MissionWithTheHUD();
            Paused(dialog);
            MenuScreensTests.Click(dialog.ButtonExit);
            StandardDialog ask = null;
            Frames.RunUntil(() => (ask = UnityEngine.Object.FindObjectOfType<StandardDialog>()) != null);
            MenuScreensTests.Click(ask.transform.Find("YesNoGroup/ButtonNo").gameObject);
            Frames.RunUntil(() => false, 1);
            Assert.True(dialog.IsVisible());
            Assert.True(GameplayController.isGameplayActive);

            MenuScreensTests.Click(dialog.ButtonExit);
            Frames.RunUntil(() => (ask = UnityEngine.Object.FindObjectOfType<StandardDialog>()) != null);
            MenuScreensTests.Click(ask.transform.Find("YesNoGroup/ButtonYes").gameObject);
            MissionEndTests.Ended<ResultPVEDialog>();
            Assert.False(dialog.IsVisible());
            Assert.False(Env.pauseMenuShowing);
        }
    }
}
