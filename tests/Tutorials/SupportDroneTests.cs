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
    // The support drone's screen (its health, its help, its fuse) and the drone gun's parts.
    public class SupportDroneTests : System.IDisposable
    {
        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            LeaveTheMenu();
        }

        // A player past the support drone tutorial, holding two drone gun parts, opens the drone's
        // screen from the base's Drones plate: it shows level 1's 100 hit points against level 2's
        // 150 on its bar; its info button opens the drone's help, which its button closes. Its fuse
        // button opens the fuse screen, where the parts' plate, tapped three times, takes the two
        // parts held (50 xp each); the fuse screen's fuse button takes them back to the drone
        // screen, which shows level 2's health to come; its sc button pays for the fuse, which
        // plays and raises the drone to level 2. Mission_003, played from its briefing, starts with
        // the drone at level 2's 150 hit points.
        [Fact]
        public void TheDroneScreenShowsItsHealthAndHelpAndItsFuseRaisesTheDronesLevel()
        {
            ScreensManager menu = InTheMenuPastTheSupportDroneTutorial();
            for (int i = 0; i < 2; i++)
                Env.play.BuyCountable(Env.play.reference.Get<StoreItemRef>("store_part_drone_gun"), "hc", 5, false);
            Tap(menu.BottomBoard.BaseButton.gameObject, () => menu.GetCurrentScreen() is BaseCategoriesScreen);
            var screen = OpenedBy<SupportDroneScreen>(menu, Element(TutorialElements.ItemType.Drones));
            Assert.Equal("100", screen.HealthLabel.nonLocalizedText);
            Assert.Equal(100f / 150f, screen.HealthProgressBar.value1, 3);

            Tap(screen.transform.Find("InfoButton").gameObject, () => Object.FindObjectOfType<HelpDialog>() != null);
            var help = Object.FindObjectOfType<HelpDialog>();
            Assert.Equal("LID_SUPPORT_DRONE_HELP", help.titleLabel.nonLocalizedText);
            Assert.NotNull(help.ScrollView.transform.Find("SupportDroneHelpContent(Clone)"));
            Tap(help.transform.Find("Button").gameObject, () => Object.FindObjectOfType<HelpDialog>() == null);

            var fuse = OpenedBy<FuseItemsScreen>(menu, screen.FuseButton.gameObject);
            var plate = fuse.Plates.Single();
            Assert.Equal("part_drone_gun", (string)plate.FuseItem.id);
            for (int i = 0; i < 3; i++) // the third tap, past the two parts held, adds none
                Click(plate.gameObject);
            Assert.Equal(2, plate.FuseItem.count);
            Frames.RunUntil(() => fuse.TotalXpLabel.nonLocalizedText == "100", 30); // the total counts up
            Assert.Equal("100", fuse.TotalXpLabel.nonLocalizedText);
            screen = OpenedBy<SupportDroneScreen>(menu, fuse.transform.Find("BottomBlock/FuseButton").gameObject);
            Assert.Equal("150", screen.HealthLabel.nonLocalizedText);
            long sc = Env.play.rules.gameState.Inventory.GetCurrencyAmount("sc");
            string log = Logged(() => Click(screen.BuyButtonTC.gameObject), () => Env.play.rules.gameState.Inventory.GetSupportDrone().Xp == 100 && menu.IsSwitchEnabled);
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

        // A player past the main tutorial, who has not won Mission_002 and has no support drone,
        // is not offered the drone parts box: the deals list the traps' box but not it, and the
        // drone gun's page, which wants its parts, leads to no box. A player past Mission_002 and
        // the support drone tutorial spins it from the deals for its hc, and its claim gives the
        // three parts; in the menu the drone tutorial starts and leads to the drone gun's page,
        // whose craft button crafts it from them.
        [Fact]
        public void TheDroneGunPartsBoxIsOfferedPastMission002AndItsPartsAreCraftedFromTheGunsPage()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            StoreScreen deals = Modes.RobotTests.OpenStore(menu, "DealsPlate");
            var boxes = deals.GetComponentsInChildren<MysteryBoxItemPlate>().Select(p => (string)p.Item.id).ToList();
            Assert.Contains("box_traps", boxes);
            Assert.DoesNotContain("box_drone_parts", boxes);
            StoreScreen store = Modes.RobotTests.OpenStore(menu, "WeaponsPlate");
            string log = Logged(() => Click(store.GetComponentsInChildren<BaseItemPlate>().Single(p => p.Item.id == "store_drone_gun").gameObject));
            var page = Assert.IsType<StoreScreenContentSupportDroneWeapon>(store.GetCurrentStoreScreenContent());
            Assert.False(page.CraftButton.GetComponent<Collider>().enabled);
            Assert.False(page.RedirectButton.activeSelf);
            LeaveTheMenu();

            menu = InTheMenuPastTheSupportDroneTutorial();
            deals = Modes.RobotTests.OpenStore(menu, "DealsPlate");
            Click(deals.GetComponentsInChildren<MysteryBoxItemPlate>().Single(p => p.Item.id == "box_drone_parts").gameObject);
            Frames.RunUntil(() => false, 1);
            var box = (StoreScreenContentMysteryBox)deals.GetCurrentStoreScreenContent();
            log += Logged(() => Click(box.StoreBuyButtonNormal.gameObject), () => box.ClaimButton.activeSelf);
            Click(box.ClaimButton);
            Assert.Equal(3, Env.play.rules.gameState.Inventory.GetCountableItemCount("part_drone_gun"));
            Assert.DoesNotContain("Exception", log);

            Frames.RunUntil(() => TutorialProps.DroneTutorialInProgress);
            int guns = Env.play.rules.gameState.Inventory.GetSupportDroneWeapons().Count;
            CraftedInTheDroneTutorial(menu);
            Assert.Equal(0, Env.play.rules.gameState.Inventory.GetCountableItemCount("part_drone_gun"));
            Assert.Equal(guns + 1, Env.play.rules.gameState.Inventory.GetSupportDroneWeapons().Count);
        }
    }
}
