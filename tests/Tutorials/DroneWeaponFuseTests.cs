using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SupportDrone;
using static Tests.Menus.MenuJobsTests;
using static Tests.Menus.MenuScreensTests;
using static Tests.Tutorials.DroneTutorialsTests;

namespace Tests.Tutorials
{
    // Drone weapons bought in the store and fused into one another on their screens, and the fuse
    // screen's buttons, shown and hidden with their blocks.
    public class DroneWeaponFuseTests : System.IDisposable
    {
        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            LeaveTheMenu();
        }

        static Zenmetor.ContractKiller3.Game.Server.CurrencyRules Currencies { get { return Env.play.rules.GetCurrencyRules(); } }

        // The drone gun's page in the weapons store: its hc buy button, with too little hc, is
        // refused by a dialog that OK closes; with 40 hc, it buys one more gun for its 40 hc, and
        // the page still sells the next one.
        static void BoughtOnItsPage(ScreensManager menu)
        {
            var inventory = Env.play.rules.gameState.Inventory;
            System.Func<long> guns = () => inventory.GetSupportDroneWeapons().Where(w => w.Id == "drone_gun").Sum(w => w.Count);
            long held = guns();
            Currencies.ConsumeCurrency("hc", Currencies.GetCurrencyAmount("hc") - 10);
            var store = Menus.StoreScreenTests.WeaponPage(menu, "store_drone_gun_hc");
            GameObject buy = store.GetCurrentStoreScreenContent().GetComponentsInChildren<StoreBuyButton>().Single(b => b.Currency == "hc").gameObject;
            string log = Logged(() => Click(buy), () => Object.FindObjectOfType<StandardDialog>() != null);
            var refused = Object.FindObjectOfType<StandardDialog>();
            Assert.True(refused != null, log);
            Assert.Equal(10, Currencies.GetCurrencyAmount("hc"));
            Click(refused.transform.Find("OkGroup/ButtonOK").gameObject);
            Frames.RunUntil(() => refused == null);
            Assert.Equal(held, guns());

            Currencies.AddCurrency("hc", 30);
            log += Logged(() => Click(buy), () => guns() == held + 1);
            Assert.True(guns() == held + 1, log);
            Assert.Equal(0, Currencies.GetCurrencyAmount("hc"));
            Assert.True(buy.activeInHierarchy, log);
            Assert.False(log.Contains("Exception"), log);
        }

        // The store page of a drone weapon slot's weapon, opened by taps on the base, the Drones plate
        // and the slot's plate: it shows the weapon equipped, its upgrade button and no buy.
        static StoreScreenContentSupportDroneWeapon SlotsPage(ScreensManager menu, string slot)
        {
            TappedToTheSlot(menu, slot, () => menu.GetCurrentScreen() is StoreScreen && menu.IsSwitchEnabled && ((StoreScreen)menu.GetCurrentScreen()).GetCurrentStoreScreenContent() != null);
            var page = (StoreScreenContentSupportDroneWeapon)((StoreScreen)menu.GetCurrentScreen()).GetCurrentStoreScreenContent();
            Assert.True(page.EquippedPlate.activeSelf && page.UpgradeButton.activeSelf && !page.GetComponentsInChildren<StoreBuyButton>().Any(), slot);
            return page;
        }

        // A player with no drone gun buys one on its page, which then still sells a second.
        [Fact]
        public void ADroneGunIsBoughtOnItsStorePage()
        {
            StartedPastTheTutorial();
            BoughtOnItsPage(MenuScene());
            Assert.Equal(1, Env.play.rules.gameState.Inventory.GetSupportDroneWeapons().Single().Count);
        }

        // A player past the support drone tutorial, whose gun (index 0, equipped) is at level 2 (xp 5
        // from the tutorial), and who holds the launcher, equipped: the store's drone rows sell their own
        // level 1. Each row's plate, clicked in the weapons store, shows no Equipped or owned badge,
        // level 1 and power 10, and its page power 10, its level 1's damage and cooldown, no count
        // or xp and no equip; then a second gun is bought on store_drone_gun_hc's page.
        [Fact]
        public void TheStoresDroneRowsShowTheirOwnLevelOneToAHolderOfDroneWeapons()
        {
            ScreensManager menu = InTheMenuHoldingTheLauncher();
            var inventory = Env.play.rules.gameState.Inventory;
            Env.play.EquipItem("drone_rocket", inventory.GetSupportDroneWeapons().Single(w => w.Id == "drone_rocket").Inventory_index);
            Assert.True(inventory.IsSupportDroneWeaponEquipped(0) && inventory.GetSupportDroneWeaponXp(0) == 5);

            string log = Logged(() =>
            {
                var store = Menus.StoreScreenTests.WeaponPage(menu, "store_drone_gun");
                foreach (var (row, damage, cooldown) in new[] { ("store_drone_gun", "10", "0.2"), ("store_drone_gun_hc", "10", "0.2"), ("store_drone_rocket", "30", "1") })
                {
                    var plate = (WeaponItemPlate)Menus.StoreScreenTests.Plate(store, row);
                    Click(plate.gameObject);
                    Frames.RunUntil(() => false, 1);
                    Assert.False(plate.Equipped.activeSelf || plate.Owned.activeSelf, row);
                    Assert.Equal(("1", "10"), (plate.LevelLabelLocalization.nonLocalizedText, plate.PowerLabelLocalization.nonLocalizedText));
                    var page = (StoreScreenContentSupportDroneWeapon)store.GetCurrentStoreScreenContent();
                    Assert.Equal((row, "10", damage, cooldown), ((string)page.ItemRef.id, page.PowerLabelLocalization.nonLocalizedText, page.DamageLabel.nonLocalizedText, page.CooldownLabel.nonLocalizedText));
                    Assert.False(page.SupportDroneWeaponXp.transform.parent.gameObject.activeSelf || page.EquippedPlate.activeSelf || page.EquipButton.activeSelf, row);
                }
            });
            Assert.False(log.Contains("Exception"), log);
            BoughtOnItsPage(menu);
        }

        // The rocket launcher's fuse screen, opened by taps: its slot's page's upgrade button and its
        // screen's fuse button.
        static FuseItemsScreen LaunchersFuseScreen(ScreensManager menu)
        {
            var page = SlotsPage(menu, "slot_rocket_launcher");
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
        // drone gun to fuse: the next test.)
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

        // A player past Mission_002 and the support drone tutorial, holding no drone gun parts, opens
        // the drone's fuse screen by taps (the base, the Drones plate, the drone's fuse button): with
        // nothing to fuse, it shows the mystery box button beside the campaign's and PvP's, as the
        // drone's redirects name the deals, and its tap opens the deals on the drone parts' box.
        [Fact]
        public void TheDronesFuseScreenWithNoPartsOpensTheDronePartsBoxFromItsMysteryBoxButton()
        {
            ScreensManager menu = InTheMenuPastTheSupportDroneTutorial();
            Tap(menu.BottomBoard.BaseButton.gameObject, () => menu.GetCurrentScreen() is BaseCategoriesScreen);
            var drone = OpenedBy<SupportDroneScreen>(menu, Element(TutorialElements.ItemType.Drones));
            var fuse = OpenedBy<FuseItemsScreen>(menu, drone.FuseButton.gameObject);
            Assert.True(Hidden(fuse, "BottomBlock/FuseButton"));
            Button(fuse, "CampaignBlock/CampaignButton");
            Button(fuse, "PVPBlock/PVPButton");
            var deals = OpenedBy<StoreScreen>(menu, Button(fuse, "MBoxBlock/MysteryBoxButton"));
            string log = Logged(() => Frames.RunUntil(() => false, 1)); // it selects the box's plate
            var box = Assert.IsType<StoreScreenContentMysteryBox>(deals.GetCurrentStoreScreenContent());
            Assert.Equal("box_drone_parts", (string)box.ItemRef.id);
            Assert.False(log.Contains("Exception"), log);
        }

        // A player past the support drone tutorial, in the menu, who bought the rocket launcher with
        // hc: its 30 hc pass the VIP event's first goal, whose reward dialog its claim button closes.
        static ScreensManager InTheMenuHoldingTheLauncher()
        {
            ScreensManager menu = InTheMenuPastTheSupportDroneTutorial();
            Env.play.BuyWeapon(Env.play.reference.Get<StoreItemRef>("store_drone_rocket_launcher"), "hc", 30, false);
            var reward = Menus.MenuJobsTests.Shown<VIPEventRewardDialog>();
            Tap(Menus.MenuJobsTests.Button(reward, "ButtonClaim"), () => reward == null);
            return menu;
        }

        // The page of a held drone weapon, opened from its slot's store list by a tap on the plate of
        // its inventory copy (index), which shows the weapon's own level.
        static StoreScreenContentSupportDroneWeapon CopysPage(ScreensManager menu, string slot, int index, string level)
        {
            System.Func<StoreItemPlate> plate = () => menu.GetCurrentScreen().GetComponentsInChildren<StoreItemPlate>().SingleOrDefault(p => ((string)p.Item.id).EndsWith("_inventory_index_" + index));
            TappedToTheSlot(menu, slot, () => menu.GetCurrentScreen() is StoreScreen && menu.IsSwitchEnabled && plate() != null);
            Assert.Equal(level, plate().LevelLabelLocalization.nonLocalizedText);
            string log = Logged(() => Click(plate().gameObject));
            Assert.False(log.Contains("Exception"), log);
            return (StoreScreenContentSupportDroneWeapon)((StoreScreen)menu.GetCurrentScreen()).GetCurrentStoreScreenContent();
        }

        // A held drone weapon's page's values: power, damage, cooldown, count and xp.
        static string[] Values(StoreScreenContentSupportDroneWeapon page)
        {
            return new[] { page.PowerLabelLocalization, page.DamageLabel, page.CooldownLabel, page.SupportDroneWeaponCount, page.SupportDroneWeaponXp }.Select(l => l.nonLocalizedText).ToArray();
        }

        // A player past the support drone tutorial holds its drone gun (index 0, xp 5: level 2,
        // equipped) and buys the rocket launcher (index 1, level 1). From the drone's slots, each held
        // weapon's plate and page show its own level and values: the gun's on the minigun slot level
        // 2, power 20, damage 20, cooldown 0.1, one held, xp 5, equipped; the launcher's on the
        // launcher's slot level 1, power 10, damage 30, cooldown 1, one held, xp 0 and its equip
        // button, whose tap equips the launcher, the gun still equipped.
        [Fact]
        public void EachHeldDroneWeaponsPageFromItsSlotShowsItsOwnValuesAndEquipState()
        {
            ScreensManager menu = InTheMenuHoldingTheLauncher();
            var inventory = Env.play.rules.gameState.Inventory;
            var gun = CopysPage(menu, "slot_minigun", 0, "2");
            Assert.Equal(new[] { "20", "20", "0.1", "1", "5" }, Values(gun));
            Assert.True(gun.EquippedPlate.activeSelf && !gun.EquipButton.activeSelf);

            var launcher = CopysPage(menu, "slot_rocket_launcher", 1, "1");
            Assert.Equal(new[] { "10", "30", "1", "1", "0" }, Values(launcher));
            Assert.True(launcher.EquipButton.activeSelf && !launcher.EquippedPlate.activeSelf);
            string log = Logged(() => Click(launcher.EquipButton), () => inventory.IsSupportDroneWeaponEquipped(1));
            Assert.True(inventory.IsSupportDroneWeaponEquipped(1) && inventory.IsSupportDroneWeaponEquipped(0) && launcher.EquippedPlate.activeSelf && !launcher.EquipButton.activeSelf, log);
            Assert.False(log.Contains("Exception"), log);
        }

        // A player past the support drone tutorial, holding the rocket launcher (its VIP reward
        // claimed), buys a second drone gun on its page, which equips it; on the minigun slot the
        // held gun's own page (index 0) shows its equip and upgrade buttons, and its equip takes it
        // back. On the launcher's fuse screen, which shows no redirect with a gun to fuse, the plus
        // on the bought gun picks it, its fuse button takes it back to the launcher's screen, and
        // the sc buy button fuses it for the price it shows: the animation plays to its end with
        // numbers on its sliders, the gun is gone and the launcher has the gun's fusion value (5) in
        // xp, level 2, whose rockets fly every 0.5 s: some 11 in six seconds of Mission_003, twice
        // its level 1's.
        [Fact]
        public void TheLauncherIsFusedWithASpareDroneGunOnItsScreen()
        {
            ScreensManager menu = InTheMenuHoldingTheLauncher();
            var inventory = Env.play.rules.gameState.Inventory;
            var launcherData = inventory.GetSupportDroneWeapons().Single(w => w.Id == "drone_rocket");
            Env.play.EquipItem("drone_rocket", launcherData.Inventory_index);

            BoughtOnItsPage(menu);
            var spare = inventory.GetSupportDroneWeapons().Single(w => w.Id == "drone_gun" && w.Xp == 0);
            Assert.True(inventory.IsSupportDroneWeaponEquipped(spare.Inventory_index));
            SlotsPage(menu, "slot_minigun");
            var store = (StoreScreen)menu.GetCurrentScreen();
            Click(store.GetComponentsInChildren<BaseItemPlate>().Single(p => ((string)p.Item.id).EndsWith("_inventory_index_0")).gameObject);
            Frames.RunUntil(() => false, 1);
            var held = (StoreScreenContentSupportDroneWeapon)store.GetCurrentStoreScreenContent();
            Assert.True(held.EquipButton.activeSelf && held.UpgradeButton.activeSelf && !held.EquippedPlate.activeSelf && !held.GetComponentsInChildren<StoreBuyButton>().Any());
            Tap(held.EquipButton, () => inventory.IsSupportDroneWeaponEquipped(0) && !inventory.IsSupportDroneWeaponEquipped(spare.Inventory_index));

            var fuse = LaunchersFuseScreen(menu);
            Assert.False(fuse.CampaignBlock.activeSelf || fuse.PVPBlock.activeSelf || fuse.MBoxBlock.activeSelf);
            var plate = fuse.Plates.Single(p => p.FuseItem.inventoryIndex == spare.Inventory_index);
            Click(plate.ButtonPlus);
            Assert.Equal(1, plate.FuseItem.count);
            var screen = OpenedBy<SupportDroneWeaponScreen>(menu, fuse.transform.Find("BottomBlock/FuseButton").gameObject);
            long sc = Currencies.GetCurrencyAmount("sc"), price = long.Parse(screen.BuyButtonTCLabel.nonLocalizedText);
            Click(screen.BuyButtonTC.gameObject);
            Assert.True(screen.IsAnimating);
            var sliders = new UITwoValuesSlider[0];
            string log = Logged(() => Frames.RunUntil(() => (sliders = Object.FindObjectsOfType<UITwoValuesSlider>().Where(s => s.transform.parent.name.StartsWith("FuseDroneWeaponLevelUpAnimation")).ToArray()).Length == 3, 600));
            Assert.Equal(3, sliders.Length);
            log += Logged(() => Frames.RunUntil(() => !screen.IsAnimating, 600));
            Assert.False(screen.IsAnimating, log);
            Assert.All(sliders, s => Assert.False(float.IsNaN(s.value1) || float.IsNaN(s.value2), s.name));
            Assert.False(log.Contains("Exception"), log);
            Assert.DoesNotContain(inventory.GetSupportDroneWeapons(), w => w.Inventory_index == spare.Inventory_index);
            Assert.Equal(5, inventory.GetSupportDroneWeaponXp(launcherData.Inventory_index));
            Assert.Equal(sc - price, Currencies.GetCurrencyAmount("sc"));

            Menus.MenuJobsTests.PlayedFromItsBriefing(menu, "Mission_003");
            Gameplay.MissionEndTests.Loaded(Gameplay.EnemyRocketTests.RocketDroneScripted);
            var launcher = GameplayController.PlayerController.ProtagonistSupportDrone.weapons.OfType<SupportDroneWeapon_RocketLauncher_Player>().Single();
            long rockets = 0;
            log = Logged(() =>
            {
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                Frames.RunUntil(() => launcher.ammo < launcher.ammoCapacity, 600);
                long before = launcher.ammoCapacity - launcher.ammo;
                Frames.RunUntil(() => false, 6 * 30);
                rockets = launcher.ammoCapacity - launcher.ammo - before;
            });
            Assert.InRange(rockets, 10, 12);
            Assert.True(!log.Contains("SupportDrone"), log);
        }
    }
}
