using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using static Tests.Menus.MenuJobsTests;
using static Tests.Menus.MenuScreensTests;
using static Tests.Tutorials.DroneTutorialsTests;

namespace Tests.Tutorials
{
    // The fuse screen's buttons, shown and hidden with their blocks.
    public class FuseScreenBlocksTests : System.IDisposable
    {
        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            LeaveTheMenu();
        }

        // The rocket launcher's fuse screen, opened by taps: its slot's page's upgrade button and its
        // screen's fuse button.
        internal static FuseItemsScreen LaunchersFuseScreen(ScreensManager menu)
        {
            var page = DroneWeaponFuseTests.SlotsPage(menu, "slot_rocket_launcher");
            return OpenedBy<FuseItemsScreen>(menu, OpenedBy<SupportDroneWeaponScreen>(menu, page.UpgradeButton).FuseButton.gameObject);
        }

        static bool Hidden(FuseItemsScreen fuse, params string[] paths)
        {
            return paths.All(path => !fuse.transform.Find(path).gameObject.activeInHierarchy);
        }

        // A player past the support drone tutorial holds the launcher and no spare drone weapon: the
        // launcher's fuse screen shows the buttons of its redirects (PVE, PVP), the campaign's and
        // PvP's, not the mystery box's, and no fuse button. The campaign's opens the map on the
        // player's latest chapter (chapter_02, open past Mission_002), PvP's the PvP screen. (With a
        // drone gun to fuse: DroneWeaponFuseTests.)
        [Fact]
        public void TheLaunchersFuseScreenShowsItsRedirectsButtonsAndNoFuseButtonWithNothingToFuse()
        {
            ScreensManager menu = InTheMenuPastTheSupportDroneTutorial();
            Env.play.BuyWeapon(Env.play.reference.Get<StoreItemRef>("store_drone_rocket_launcher"), "hc", 30, false);
            Env.play.EquipItem("drone_rocket", Env.play.rules.gameState.Inventory.GetSupportDroneWeapons().Single(w => w.Id == "drone_rocket").Inventory_index);

            var fuse = LaunchersFuseScreen(menu);
            Assert.True(Hidden(fuse, "MBoxBlock/MysteryBoxButton", "BottomBlock/FuseButton"));
            Button(fuse, "PVPBlock/PVPButton");
            var campaign = OpenedBy<PVECampaignScreen>(menu, Button(fuse, "CampaignBlock/CampaignButton"));
            Frames.RunUntil(() => campaign.SelectedChapter != null);
            Assert.Equal("chapter_02", (string)campaign.SelectedChapter.id);
            OpenedBy<PVPLandingScreen>(menu, Button(LaunchersFuseScreen(menu), "PVPBlock/PVPButton"));
        }
    }
}
