using System.Linq;
using Services;
using Tests.Social;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Facebook;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Plugins.ZenmetorAnalytics;
using static Tests.Menus.MenuScreensTests;
using static Tests.Menus.MenuJobsTests;

namespace Tests.Platform
{
    // The platform jobs on the started program: analytics, purchases, notifications and local mail.
    public class PlatformJobsTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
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

        // A weapon upgrade bought on its upgrades screen is in force at once on the weapon that the
        // screens and the mission read, and on that weapon alone; one with a timer on its store row,
        // once its time is up.
        [Fact]
        public void ABoughtWeaponUpgradeIsInForceAtOnce()
        {
            StartedPastTheTutorial();
            var reference = Env.play.reference;
            Env.play.BuyWeapon(reference.Get<StoreItemRef>("store_weapon_rifle"), "sc", 200, false);
            Env.play.BuyWeapon(reference.Get<StoreItemRef>("store_weapon_sniper"), "sc", 300, false);
            var rifle = Env.player.GetWeapon("weapon_rifle");
            Assert.Equal(20, rifle.damage_value);
            var screen = Tests.Menus.MenuJobsTests.WeaponUpgradesScreen(MenuScene());
            Assert.Equal("weapon_rifle", screen.GetUpgradeableItemId());

            Tests.Menus.MenuJobsTests.BuyOnTheUpgradesScreen(screen, "rifle_damage_1");

            Assert.Equal(25, Env.player.GetWeapon("weapon_rifle").damage_value);
            Assert.Equal(50, Env.player.GetWeapon("weapon_sniper").damage_value);

            Tests.Menus.MenuJobsTests.BuyOnTheUpgradesScreen(screen, "rifle_clip_1");
            Assert.Equal(30, rifle.clip_size);
            Frames.RunUntil(() => Env.play.rules.IsUpgradePurchaised("weapon_rifle", "rifle_clip_1"), 300);
            Assert.Equal(35, rifle.clip_size);
        }

        // The menu's Facebook button is offered once the service has read its settings, to a player past
        // the tutorial. A tap opens its login dialog, whose login tapped with no network (the player's
        // device has none) only shows the network error: nothing waits; the error and the dialog are
        // closed. Opened again and tapped on a network, the login waits for the sign-in plugin, which
        // ends it on a later frame with nobody logged in: the wait and the dialog go, the login is not
        // counted as used, and the button stays offered.
        [Fact]
        public void TheFacebookLoginFromTheMenuButtonIsRefused()
        {
            Tests.Menus.MenuScreensTests.StartedPastTheTutorial();
            try
            {
                var button = ((LandingScreen)Tests.Menus.MenuScreensTests.MenuScene().GetCurrentScreen()).FacebookButton.gameObject;
                Assert.True(button.activeInHierarchy);

                Click(button);
                var dialog = Tests.Menus.MenuJobsTests.Shown<FacebookCallToActionDialog>();
                Click(Button(dialog, "ActionButton"));
                Click(Button(Assert.Single(UnityEngine.Resources.FindObjectsOfTypeAll<StandardDialog>()), "OkGroup/ButtonOK"));
                Assert.Empty(UnityEngine.Resources.FindObjectsOfTypeAll<DialogWait>());
                Click(Button(dialog, "CloseButton/Button"));
                Frames.RunUntil(() => dialog == null);

                Click(button);
                dialog = Tests.Menus.MenuJobsTests.Shown<FacebookCallToActionDialog>();
                UnityEngine.Application.internetReachability = UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork;
                try { Click(Button(dialog, "ActionButton")); }
                finally { UnityEngine.Application.internetReachability = UnityEngine.NetworkReachability.NotReachable; }
                Assert.Single(UnityEngine.Resources.FindObjectsOfTypeAll<DialogWait>());
                Frames.RunUntil(() => dialog == null && UnityEngine.Resources.FindObjectsOfTypeAll<DialogWait>().Length == 0, 30);

                Assert.True(dialog == null);
                Assert.Empty(UnityEngine.Resources.FindObjectsOfTypeAll<DialogWait>());
                Assert.False(Zenmetor.Plugins.ASocial.Facebook.IsLoggedIn());
                Assert.Null(Zenmetor.Plugins.ASocial.Facebook.GetID());
                Assert.False(Env.fb.loginFeatureUsed);
                Assert.True(button.activeSelf);
            }
            finally
            {
                Tests.Menus.MenuScreensTests.LeaveTheMenu();
            }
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

        // The scheduled notifications are cleared on resume and before each new set, so pause, resume,
        // pause leaves the one set (the player's turning them on scheduled one already).
        [Fact]
        public void ResumingClearsTheScheduledNotifications()
        {
            Started.Program();
            var scheduled = ANM_Wrapper.Instance.Scheduled;
            Env.notifications.anyNotificationsEnabled = true;
            Env.OnApplicationPause(true);
            Assert.Equal(5, scheduled.Count);

            Env.OnApplicationPause(false);
            Assert.Empty(scheduled);
            Env.OnApplicationPause(true);

            Assert.Equal(5, scheduled.Count);
        }

        // A local message is kept (in the player's prefs) until a menu is up, then handed to the
        // handler of its subject each time the landing screen opens, until that handler reads it.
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

            ScreensManager menu = MenuScene(); // its landing screen shows the local mail
            void BackToTheLandingScreen()
            {
                Click(menu.BottomBoard.StoreButton.gameObject);
                Opened<StoreCategoriesScreen>(menu);
                Click(menu.BottomBoard.HomeButton.gameObject);
                Opened<LandingScreen>(menu);
            }
            Assert.Equal(new[] { "reward_1" }, handled);
            BackToTheLandingScreen();
            Assert.Equal(new[] { "reward_1", "reward_1" }, handled);
            read();
            BackToTheLandingScreen();
            Assert.Equal(2, handled.Count);
        }
    }
}
