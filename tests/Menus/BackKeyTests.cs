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
    // The device's back key on the menu's dialogs: EnvComponent's frames hand it to BackKeyManager,
    // which taps the top dialog's button that it finds by name.
    public class BackKeyTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        // The back key pressed for a frame and let go, and the frames after it: nothing fails on its way.
        static void Back(System.Func<bool> until)
        {
            string log = Logged(() => Input.Press(KeyCode.Escape), until);
            Assert.Contains("Backkey pressed", log);
            Assert.False(log.Contains("Exception"), log);
        }

        // After a won contract, with his base attacked while he was away, the player presses the back
        // key on the menu's dialogs: it closes the new battle log, the Facebook login's dialog and the
        // blocked players' dialog, as their close buttons do; on the one-time offer that the contract
        // brings it asks first, as the offer's close button does, and on that standard dialog it
        // answers no: the offer stays. The drop dialog of a won mission goes, as its claim button
        // takes it down, on to the menu; the VIP event's reward, paid for hard currency spent, is
        // claimed as by the dialog's claim button, and the menu goes to the VIP event screen, where
        // it closes the event's details, opened by the screen's details button, as their button does.
        [Fact]
        public void TheBackKeyClosesAnswersNoAndClaims()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            Play.PlayJobsTests.Play("Mission_003", true);
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            BaseAttacked();
            ScreensManager menu = MenuScene();
            var log = Shown<NewBattleLogDialog>();
            Back(() => log == null);
            Assert.True(log == null);
            Click(((LandingScreen)menu.GetCurrentScreen()).FacebookButton.gameObject);
            var login = Shown<Zenmetor.ContractKiller3.Facebook.FacebookCallToActionDialog>();
            Back(() => login == null);
            Assert.True(login == null);
            Click(menu.TopBoard.SettingsButton.gameObject);
            var settings = Opened<SettingsScreen>(menu);
            Click(settings.GetComponentsInChildren<UIButton>().Single(b => b.name == "BlockedPlayersButton").gameObject);
            var blocked = Shown<BlackListDialog>();
            Back(() => blocked == null);
            Assert.True(blocked == null);

            Click(menu.BottomBoard.CampaignButton.gameObject);
            var offer = Shown<OneTimeOfferDialogItem>();
            StandardDialog confirm = null;
            Back(() => (confirm = Resources.FindObjectsOfTypeAll<StandardDialog>().FirstOrDefault(d => d.IsVisible())) != null);
            Assert.Equal(Strings.GetString("LID_ONE_TIME_OFFER_CLOSING_CONFIRMATION_MESSAGE"), confirm.Message.nonLocalizedText);
            Back(() => confirm == null);
            Assert.True(confirm == null);
            Assert.True(offer != null && offer.IsVisible());

            LeaveTheMenu();
            Play.PlayJobsTests.StartedPastTheTutorial();
            Play.PlayJobsTests.Play("Mission_001", true); // the VIP event's
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            Click(Play.PlayJobsTests.Play("Mission_004", true, hint: true).ClaimButton);
            DropDialog drops = null;
            Frames.RunUntil(() => (drops = Object.FindObjectOfType<DropDialog>()) != null, 100);
            Back(() => Application.loadedLevelName == "Menu");
            Assert.True(drops == null);
            Assert.Equal("Menu", Application.loadedLevelName);
            LoadingScreen.HideImmediately();
            menu = MenuScene();
            var before = Resources.FindObjectsOfTypeAll<VIPEventRewardDialog>();
            Env.play.BuyWeapon(Env.play.reference.Get<Zenmetor.ContractKiller3.Model.StoreItemRef>("store_drone_rocket"), "hc", 30, false);
            VIPEventRewardDialog reward = null;
            Frames.RunUntil(() => (reward = Resources.FindObjectsOfTypeAll<VIPEventRewardDialog>().Except(before).FirstOrDefault()) != null && reward.IsVisible());
            Assert.Equal("25", reward.Hc.nonLocalizedText);
            Back(() => reward == null);
            Assert.True(reward == null);
            var screen = Opened<VIPEventScreen>(menu);
            Click(Button(screen, "DetailsButton"));
            var details = Shown<VIPEventDetailsDialog>();
            Back(() => details == null);
            Assert.True(details == null);
            Assert.Same(screen, menu.GetCurrentScreen());
        }

        // A player past the main tutorial wins the support drone mission and continues past the
        // level-up: the back key cancels the level's share, as its cancel button does, and the menu
        // loads. In a new game, after a won contract, it closes the limited-time offer that the win
        // starts (the offer stays). In another game it closes the dialog of the base's vault cap
        // upgrade, done at once on the upgrades screen. An item pack bought on its page in the deals
        // brings its story dialog, which it continues past. With no dialog left, a press asks the
        // device's exit prompt.
        [Fact]
        public void TheBackKeyCancelsTheShareClosesTheOfferAndContinues()
        {
            Play.PlayJobsTests.PlayedToLevelTwo();
            Click(Button(Object.FindObjectOfType<LevelUpDialog>(), "ContinueButton"));
            Zenmetor.ContractKiller3.Facebook.FacebookShareStoryDialog share = null;
            Frames.RunUntil(() => (share = Object.FindObjectOfType<Zenmetor.ContractKiller3.Facebook.FacebookShareStoryDialog>()) != null);
            Back(() => Application.loadedLevelName == "Menu");
            Assert.True(share == null);
            Assert.Equal("Menu", Application.loadedLevelName);

            LeaveTheMenu();
            Play.PlayJobsTests.StartedPastTheTutorial();
            Play.PlayJobsTests.Play("Mission_003", true);
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            ScreensManager menu = MenuScene();
            var offer = Shown<LimitedTimeOfferDialog>();
            Back(() => offer == null);
            Assert.True(offer == null);
            Assert.NotNull(Env.offers.GetActiveLimitedTimeOffer());

            LeaveTheMenu(); // the elite tutorial would start on the campaign
            StartedPastTheTutorial();
            menu = MenuScene();
            Click(((LandingScreen)menu.GetCurrentScreen()).BaseUpgradeButton.gameObject);
            BuyOnTheUpgradesScreen(Opened<UpgradesScreen>(menu), "base_vault_cap_1");
            var upgraded = Shown<UpgradeCompletedWideDialog>();
            Back(() => upgraded == null);
            Assert.True(upgraded == null);
            Assert.IsType<UpgradesScreen>(menu.GetCurrentScreen());

            var deals = Modes.RobotTests.OpenStore(menu, "DealsPlate");
            Click(deals.Grid.GetComponentsInChildren<BaseItemPlate>().Single(p => p.Item.id == "pack_starter").gameObject);
            Frames.RunUntil(() => false, 1);
            Click(deals.GetCurrentStoreScreenContent().GetComponentInChildren<StoreBuyButton>().gameObject);
            var story = Shown<StoryDialog>();
            Back(() => story == null);
            Assert.True(story == null);
            Back(null); // with no dialog left it asks the device's exit prompt
            Assert.IsType<StoreScreen>(menu.GetCurrentScreen());
        }
    }
}
