using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using static Tests.Menus.MenuJobsTests;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Menus
{
    // The settings screen's What's New and restore purchases, tapped as the player taps them.
    public class SettingsTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        static SettingsScreen Settings(ScreensManager menu)
        {
            Click(menu.TopBoard.SettingsButton.gameObject);
            return Opened<SettingsScreen>(menu);
        }

        // What's New shows on the settings with its badge while the player has not read it; its
        // button opens the dialog with the content that the whats_new_dialog_path row names, and
        // clears the badge; the dialog's close button closes it.
        [Fact]
        public void WhatsNewOpensFromTheSettingsAndItsBadgeClears()
        {
            StartedPastTheTutorial();
            SettingsScreen settings = Settings(MenuScene());
            Assert.True(settings.WhatsNewButton.activeSelf);
            Assert.True(settings.WhatsNewBadge.activeSelf);

            string log = Logged(() => Click(settings.WhatsNewButton));
            Assert.DoesNotContain("Exception", log);
            var dialog = Shown<WhatsNewDialog>();
            Assert.NotNull(dialog.transform.Find("Content/WhatsNewDialogContent(Clone)"));
            Assert.False(settings.WhatsNewBadge.activeSelf);
            Assert.False(Env.play.IsWhatsNewHasBadge());
            Click(Button(dialog, "CloseButton"));
            Frames.RunUntil(() => dialog == null);
            Assert.True(dialog == null);
        }

        // Restore purchases tells the player what the store answered, that it restored nothing,
        // before any purchase was tried (the store's session not yet opened) and after one that the
        // unpaid billing refused; nothing is bought.
        [Fact]
        public void RestorePurchasesAnswersBeforeAndAfterARefusedPurchase()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            Restore(Settings(menu));

            StoreScreen store = StoreScreenTests.WeaponPage(menu, "store_weapon_sniper_gold");
            StoreBuyButton buy = null;
            Frames.RunUntil(() => (buy = store.GetCurrentStoreScreenContent().GetComponentInChildren<StoreBuyButton>()) != null, 100);
            Frames.RunUntil(() => false, 30); // the store's list has settled on the page
            Answered(buy.gameObject); // the unpaid billing's refusal
            Click(menu.BottomBoard.HomeButton.gameObject); // the settings button is the landing screen's
            Opened<LandingScreen>(menu);

            Restore(Settings(menu));
            Assert.False(Env.play.rules.gameState.Inventory.HasWeapon("weapon_sniper_gold"));
        }

        // The restore button tapped: the store's answer shows, and its OK closes it.
        static void Restore(SettingsScreen settings)
        {
            string log = Logged(() => Assert.Equal(Strings.GetString("LID_RESTORE_IAP_MESSAGE"), Answered(Button(settings, "ButtonDurableIaps"))));
            Assert.DoesNotContain("Exception", log);
        }

        // The tap on the button brings up a new standard dialog: its message, once its OK has closed it.
        static string Answered(GameObject button)
        {
            var before = Resources.FindObjectsOfTypeAll<StandardDialog>();
            StandardDialog shown = null;
            Click(button);
            Frames.RunUntil(() => (shown = Resources.FindObjectsOfTypeAll<StandardDialog>().Except(before).FirstOrDefault()) != null, 300);
            Assert.True(shown != null, "the tap answered nothing");
            string message = shown.Message.nonLocalizedText;
            Click(Button(shown, "OkGroup/ButtonOK"));
            Frames.RunUntil(() => shown == null);
            Assert.True(shown == null);
            return message;
        }
    }
}
