using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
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

        // The back key closes the blocked players' dialog, as its close button does. On the one-time
        // offer that a won contract brings, whose close button asks first, it answers no: the offer
        // stays. The VIP event's reward, paid for hard currency spent, is claimed by it as by the
        // dialog's claim button, and the menu goes to the VIP event screen.
        [Fact]
        public void TheBackKeyClosesAnswersNoAndClaims()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            Play.PlayJobsTests.Play("Mission_003", true);
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            ScreensManager menu = MenuScene();
            Click(menu.TopBoard.SettingsButton.gameObject);
            var settings = Opened<SettingsScreen>(menu);
            Click(settings.GetComponentsInChildren<UIButton>().Single(b => b.name == "BlockedPlayersButton").gameObject);
            var blocked = Shown<BlackListDialog>();
            Back(() => blocked == null);
            Assert.True(blocked == null);

            Click(menu.BottomBoard.CampaignButton.gameObject);
            var offer = Shown<OneTimeOfferDialogItem>();
            Click(Button(offer, "CloseButton"));
            var confirm = Assert.Single(Resources.FindObjectsOfTypeAll<StandardDialog>(), d => d.IsVisible());
            Back(() => confirm == null);
            Assert.True(confirm == null);
            Assert.True(offer != null && offer.IsVisible());

            LeaveTheMenu();
            Play.PlayJobsTests.StartedPastTheTutorial();
            Play.PlayJobsTests.Play("Mission_001", true); // the VIP event's
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            menu = MenuScene();
            var before = Resources.FindObjectsOfTypeAll<VIPEventRewardDialog>();
            Env.play.BuyWeapon(Env.play.reference.Get<Zenmetor.ContractKiller3.Model.StoreItemRef>("store_drone_rocket"), "hc", 30, false);
            VIPEventRewardDialog reward = null;
            Frames.RunUntil(() => (reward = Resources.FindObjectsOfTypeAll<VIPEventRewardDialog>().Except(before).FirstOrDefault()) != null && reward.IsVisible());
            Back(() => reward == null);
            Assert.True(reward == null);
            Assert.Empty(Env.play.rules.gameState.PlayerData.PendingVIPEventRewards);
            Opened<VIPEventScreen>(menu);
        }
    }
}
