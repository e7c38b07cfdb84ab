using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using static Tests.Menus.MenuScreensTests;
using static Tests.Tutorials.DroneTutorialsTests;

namespace Tests.Tutorials
{
    // The support drone's own screen: its stats, its help and its fuse.
    public class SupportDroneTests : System.IDisposable
    {
        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            LeaveTheMenu();
        }

        static SupportDroneScreen DroneScreen(ScreensManager menu)
        {
            ClosedTheMenusDialogsUntil(() => menu.GetCurrentScreen() is LandingScreen && Object.FindObjectOfType<ModalDialogContent>() == null);
            Tap(menu.BottomBoard.BaseButton.gameObject, () => menu.GetCurrentScreen() is BaseCategoriesScreen);
            Tap(Element(TutorialElements.ItemType.Drones), () => menu.GetCurrentScreen() is SupportDroneScreen && menu.IsSwitchEnabled);
            return (SupportDroneScreen)menu.GetCurrentScreen();
        }

        // A player past the support drone tutorial, holding two drone gun parts, opens the drone's
        // screen from the base's Drones plate: it shows level 1's 100 hit points against level 2's
        // 150 on its bar; its info button opens the drone's help, which its button closes. Its fuse
        // button opens the fuse screen, where the parts' plate is tapped twice (50 xp each), and the
        // fuse screen's fuse button takes them back to the drone screen, which shows level 2's
        // health to come; its sc button pays for the fuse, which plays and raises the drone to
        // level 2. Mission_003, played from its briefing, starts with the drone at 150 hit points.
        [Fact]
        public void TheDroneScreenShowsItsHealthAndHelpAndItsFuseRaisesTheDronesLevel()
        {
            PastTheSupportDroneTutorial();
            for (int i = 0; i < 2; i++)
                Env.play.BuyCountable(Env.play.reference.Get<StoreItemRef>("store_part_drone_gun"), "hc", 5, false);
            OnANetwork();
            ScreensManager menu = MenuScene();
            SupportDroneScreen screen = null;
            string log = Logged(() => screen = DroneScreen(menu));
            Assert.Equal("100", screen.HealthLabel.nonLocalizedText);
            Assert.Equal(100f / 150f, screen.HealthProgressBar.value1, 3);

            Tap(screen.transform.Find("InfoButton").gameObject, () => Object.FindObjectOfType<HelpDialog>() != null);
            var help = Object.FindObjectOfType<HelpDialog>();
            Assert.Equal("LID_SUPPORT_DRONE_HELP", help.titleLabel.nonLocalizedText);
            Assert.NotNull(help.ScrollView.transform.Find("SupportDroneHelpContent(Clone)"));
            Tap(help.transform.Find("Button").gameObject, () => Object.FindObjectOfType<HelpDialog>() == null);

            log += Logged(() => Click(screen.FuseButton.gameObject), () => menu.GetCurrentScreen() is FuseItemsScreen && menu.IsSwitchEnabled);
            var fuse = Assert.IsType<FuseItemsScreen>(menu.GetCurrentScreen());
            var plate = fuse.Plates.Single();
            Assert.Equal("part_drone_gun", (string)plate.FuseItem.id);
            Click(plate.gameObject);
            Click(plate.gameObject);
            Assert.Equal(2, plate.FuseItem.count);
            log += Logged(() => Click(fuse.transform.Find("FuseButton").gameObject), () => menu.GetCurrentScreen() is SupportDroneScreen && menu.IsSwitchEnabled);
            screen = (SupportDroneScreen)menu.GetCurrentScreen();
            Assert.Equal("150", screen.HealthLabel.nonLocalizedText);
            long sc = Env.play.rules.gameState.Inventory.GetCurrencyAmount("sc");
            log += Logged(() => Click(screen.BuyButtonTC.gameObject), () => Env.play.rules.gameState.Inventory.GetSupportDrone().Xp == 100 && menu.IsSwitchEnabled);
            Assert.Equal(100, Env.play.rules.gameState.Inventory.GetSupportDrone().Xp);
            Assert.Equal(sc - 1, Env.play.rules.gameState.Inventory.GetCurrencyAmount("sc"));
            Assert.Equal(0, Env.play.rules.gameState.Inventory.GetCountableItemCount("part_drone_gun"));
            Assert.Equal("2", screen.XpLevelLabel.nonLocalizedText);
            Assert.Equal("150", screen.HealthLabel.nonLocalizedText);
            Assert.Equal(1f, screen.HealthProgressBar.value1);
            Assert.DoesNotContain("Exception", log);

            Menus.MenuJobsTests.PlayedFromItsBriefing(menu, "Mission_003");
            Gameplay.MissionEndTests.Loaded();
            var drone = GameplayController.PlayerController.ProtagonistSupportDrone;
            Assert.Equal(150f, drone.destructible.totalHP);
            Assert.Equal(150f, drone.destructible.hp);
        }
    }
}
