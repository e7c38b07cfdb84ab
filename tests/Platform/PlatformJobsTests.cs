using System.Linq;
using Services;
using Tests.Social;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Plugins.ZenmetorAnalytics;

namespace Tests.Platform
{
    // The platform jobs on the started program: analytics, purchases, notifications and local mail.
    public class PlatformJobsTests : System.IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        // Events built before the analytics sender is set up wait in a queue; the status check that
        // the game runs before its server actions sets the sender up, and the queue and every event
        // after it reach the analytics client.
        [Fact]
        public void EventsReachTheAnalyticsClientOnceTheStatusCheckSetsUpTheSender()
        {
            Started.Program();
            ZenmetorAnalyticsFactory.LoggedEvents.Clear();
            bool flushed = false;
            Env.netflow.FlushOperationsQueue(() => flushed = true);
            Frames.RunUntil(() => flushed && ZenmetorAnalyticsFactory.LoggedEvents.Count > 0);

            Env.gameAnalytics.APP__GAME_PLAYER_INFO();

            Assert.Contains(ZenmetorAnalyticsFactory.LoggedEvents, e => e[0] == "APP" && e[1] == "AB_TEST");
            Assert.Equal("GAME_PLAYER_INFO", ZenmetorAnalyticsFactory.LoggedEvents.Last()[1]);
        }

        // The billing stand-in answers unpaid: a purchase from the bank (Env.play.PurchaseIAP) ends on
        // its failed transaction path, with its refusal dialog, the end-of-purchase callback and the
        // IAP_FAIL event (not as bought, not as cancelled); nothing is granted and no receipt is kept.
        [Fact]
        public void APurchaseTheStoreDoesNotPayIsRefusedAndGrantsNothing()
        {
            Started.Program();
            long hc = Env.play.rules.GetAmount("hc");
            ZenmetorAnalyticsFactory.LoggedEvents.Clear();
            Env.netflow.FlushOperationsQueue(null); // sets the analytics sender up
            bool bought = false, ended = false;
            int dialogs = UnityEngine.Resources.FindObjectsOfTypeAll<StandardDialog>().Length;
            Env.play.PurchaseIAP(Env.play.reference.Get<IAPRef>("iap_hc_small"), false, () => bought = true, () => ended = true);
            Frames.RunUntil(() => ended, 600);

            Assert.False(bought);
            Assert.True(ended);
            Assert.Equal(dialogs + 1, UnityEngine.Resources.FindObjectsOfTypeAll<StandardDialog>().Length);
            Assert.Contains(ZenmetorAnalyticsFactory.LoggedEvents, e => e[1] == "IAP_FAIL");
            Assert.Equal(hc, Env.play.rules.GetAmount("hc"));
            Assert.Empty(Env.androidreceipt);
        }

        // Local notifications are scheduled on the device when the game goes to the background, and
        // only once the player has turned them on.
        [Fact]
        public void GoingToTheBackgroundSchedulesTheNotificationsThePlayerTurnedOn()
        {
            Started.Program();
            var scheduled = ANM_Wrapper.Instance.Scheduled;
            scheduled.Clear();
            Env.OnApplicationPause(true);
            Assert.Empty(scheduled);

            Env.notifications.anyNotificationsEnabled = true;
            scheduled.Clear();
            Env.OnApplicationPause(true);

            Assert.Contains(scheduled, n => n.Key == 3 * 24 * 3600);
            Assert.Contains(scheduled, n => n.Key == 21 * 24 * 3600);
        }

        // A local message is kept (in the player's prefs) until a menu is up, then handed to the
        // handler of its subject, and stays until that handler reads it.
        [Fact]
        public void ALocalMessageWaitsForTheMenuAndStaysUntilItsHandlerReadsIt()
        {
            Started.Program();
            var handled = new System.Collections.Generic.List<string>();
            System.Action read = null;
            Env.localMail.RegisterMsgHandler("TEST_SUBJECT", (msg, onRead) => { handled.Add(msg.body); read = onRead; });

            Env.localMail.AddMsg("TEST_SUBJECT", "reward_1");
            Assert.Empty(handled);
            Assert.Contains("reward_1", UnityEngine.PlayerPrefs.GetString("CK3LocalMail"));

            var instance = typeof(ScreensManager).GetProperty("Instance");
            var menu = new UnityEngine.GameObject("menu");
            instance.SetValue(null, menu.AddComponent<ScreensManager>());
            try
            {
                Env.localMail.ShowLocalMail();
                Env.localMail.ShowLocalMail();
                Assert.Equal(new[] { "reward_1", "reward_1" }, handled);
                read();
                Env.localMail.ShowLocalMail();
                Assert.Equal(2, handled.Count);
            }
            finally
            {
                instance.SetValue(null, null);
                UnityEngine.Object.DestroyImmediate(menu);
            }
        }
    }
}
