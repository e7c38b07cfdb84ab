using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using static Tests.Menus.MenuJobsTests;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Menus
{
    // The dialogs that tell the player something and are answered by a tap: the VIP event's details,
    // and the one the menu shows when it has had no connection for a while.
    public class InfoDialogsTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        // The tap, and the frames after it until the condition holds: nothing fails on its way.
        internal static void Tap(GameObject button, System.Func<bool> until)
        {
            string log = Logged(() => Click(button), until);
            Assert.False(log.Contains("Exception"), log);
        }

        // The VIP event that the first won mission starts is announced in the menu; the announcement's
        // details button takes the player to the event's screen, whose details button opens the
        // event's rules, closed by their button, and opened again.
        [Fact]
        public void TheVIPEventsDetailsOpenFromItsScreenAndClose()
        {
            Events.EventJobsTests.PastTheVIPEventsMission();
            ScreensManager menu = MenuScene();
            Tap(Button(Shown<VIPEventStartedDialog>(), "DetailsButton"), () => menu.GetCurrentScreen() is VIPEventScreen);
            var screen = Opened<VIPEventScreen>(menu);
            for (int time = 0; time < 2; time++)
            {
                VIPEventDetailsDialog details = null;
                Tap(Button(screen, "DetailsButton"), () => (details = Object.FindObjectOfType<VIPEventDetailsDialog>()) != null && details.IsVisible());
                Assert.True(details.IsVisible());
                Tap(Button(details, "Button"), () => details == null);
                Assert.True(details == null);
                Assert.Same(screen, menu.GetCurrentScreen());
            }
        }

        // Offline, the menu waits 30 s and then asks for a restart, with the restart button alone;
        // left unanswered for another 30 s it is not asked twice. The restart button restarts the
        // game softly and the dialog goes.
        [Fact]
        public void TheNoConnectionDialogsRestartButtonRestartsTheGame()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            float start = Time.realtimeSinceStartup;
            NetworkErrorDialog dialog = null;
            Frames.RunUntil(() => (dialog = Object.FindObjectOfType<NetworkErrorDialog>()) != null, 1000);
            Assert.InRange(Time.realtimeSinceStartup - start, 29f, 31f);
            Frames.RunUntil(() => false, 930);
            Assert.Single(Object.FindObjectsOfType<NetworkErrorDialog>());
            Assert.True(dialog.IsVisible());
            Assert.Equal(new[] { "ButtonRestart" }, new[] { dialog.RetryButton, dialog.RestartButton, dialog.OkButton, dialog.CloseButton }
                .Where(b => b.activeSelf).Select(b => b.name));
            Assert.Equal("Cannot Connect to Server", dialog.Title.nonLocalizedText);

            Assert.False(Env.flags.Has(EnvFlags.GameAfterSoftRestart));
            Tap(Button(dialog, "ButtonRestart"), () => Env.flags.Has(EnvFlags.GameAfterSoftRestart) && Env.flags.Has(EnvFlags.GameStarted));
            Assert.True(Env.flags.Has(EnvFlags.GameAfterSoftRestart) && Env.flags.Has(EnvFlags.GameStarted));
            Assert.True(dialog == null);
        }
    }
}
