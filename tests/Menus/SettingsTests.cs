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

        static GameObject ButtonOf(SettingsScreen settings, string name)
        {
            return settings.GetComponentsInChildren<UIButton>().Single(b => b.name == name).gameObject;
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

            string log = Logged(() => Click(ButtonOf(settings, "WhatsNewButton")));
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
            var before = Resources.FindObjectsOfTypeAll<StandardDialog>();
            StandardDialog failed = null;
            Click(buy.gameObject);
            Frames.RunUntil(() => (failed = Resources.FindObjectsOfTypeAll<StandardDialog>().Except(before).FirstOrDefault()) != null, 300);
            Click(Button(failed, "OkGroup/ButtonOK"));
            Frames.RunUntil(() => failed == null);
            Click(menu.BottomBoard.HomeButton.gameObject); // the settings button is the landing screen's
            Opened<LandingScreen>(menu);

            Restore(Settings(menu));
            Assert.False(Env.play.rules.gameState.Inventory.HasWeapon("weapon_sniper_gold"));
        }

        // The restore button tapped: the store's answer shows, and its OK closes it.
        static void Restore(SettingsScreen settings)
        {
            var before = Resources.FindObjectsOfTypeAll<StandardDialog>();
            StandardDialog answer = null;
            string log = Logged(() => Click(ButtonOf(settings, "ButtonDurableIaps")),
                () => (answer = Resources.FindObjectsOfTypeAll<StandardDialog>().Except(before).FirstOrDefault()) != null);
            Assert.DoesNotContain("Exception", log);
            Assert.True(answer != null, "the restore answered nothing");
            Assert.Equal(Strings.GetString("LID_RESTORE_IAP_MESSAGE"), answer.Message.nonLocalizedText);
            Click(Button(answer, "OkGroup/ButtonOK"));
            Frames.RunUntil(() => answer == null);
            Assert.True(answer == null);
        }
    }
}
