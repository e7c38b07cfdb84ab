using System;
using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Modes
{
    // The base's upgrades, bought on the equipped base's upgrades screen (opened by the landing
    // screen's base upgrade button) by taps on an upgrade's plate and its buy button.
    public class BaseTests : IDisposable
    {
        public void Dispose()
        {
            Menus.MenuScreensTests.LeaveTheMenu();
        }

        static CurrencyRules Currencies { get { return Env.play.rules.GetCurrencyRules(); } }

        // The equipped base's upgrades screen, opened by the landing screen's base upgrade button.
        static UpgradesScreen BaseUpgradesScreen(ScreensManager menu)
        {
            Menus.MenuScreensTests.Click(((LandingScreen)menu.GetCurrentScreen()).BaseUpgradeButton.gameObject);
            return Menus.MenuScreensTests.Opened<UpgradesScreen>(menu);
        }

        static void BuyUpgrade(UpgradesScreen screen, string upgradeId)
        {
            Menus.MenuJobsTests.BuyOnTheUpgradesScreen(screen, upgradeId);
            Frames.RunUntil(() => Env.play.rules.IsUpgradePurchaised("base_set_01", upgradeId), 100);
        }

        static float CollectSupplyOfAnHour()
        {
            Env.play.rules.gameState.PlayerData.LastTimeOfCollectSupply = DateTime.UtcNow.AddHours(-1);
            float collected = -1;
            Env.play.CollectSupply(count => collected = count);
            Frames.RunUntil(() => collected >= 0, 100);
            return collected;
        }

        // The vault cap upgrade raises the cap that the upgrade screen and its completion dialog
        // show, 500 to 600, and the one the rules fill the vault to: the supply of an hour fills
        // it up to 600, and once it is full the next hour's supply is not taken.
        [Fact]
        public void TheVaultCapUpgradeRaisesTheCapTheRulesApply()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            UpgradesScreen screen = BaseUpgradesScreen(Menus.MenuScreensTests.MenuScene());
            var baseInfo = (BaseDescriptor)screen.infoProvider;
            Assert.Equal(500, baseInfo.vault_cap);
            BuyUpgrade(screen, "base_vault_cap_1");
            Assert.Equal(600, baseInfo.vault_cap);
            Assert.Equal(600, Env.play.GetEquippedBaseDescriptor().vault_cap);
            var row = UnityEngine.Object.FindObjectOfType<UpgradeCompletedWideDialog>().Grid.GetComponentsInChildren<LabelLocalization>();
            Assert.Equal(new[] { "Vault capacity", "500", "600" }, Array.ConvertAll(row, label => label.nonLocalizedText));

            Currencies.AddCurrency("tc", 595);
            Assert.Equal(5, CollectSupplyOfAnHour());
            Assert.Equal(600, Currencies.GetCurrencyAmount("tc"));
            Assert.Equal(0, CollectSupplyOfAnHour());
            Assert.Equal(600, Currencies.GetCurrencyAmount("tc"));
        }

        // The base tab's traps plate opens the traps' store, with no exception, which lists the
        // traps; a trap's page shows its banner and its effect (the mine's a share of the health,
        // the slow trap's the time), and a tap on the other trap's plate shows that one's.
        [Fact]
        public void TheTrapsPlateOpensTheTrapsStore()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            ScreensManager menu = Menus.MenuScreensTests.MenuScene();
            Menus.MenuScreensTests.Click(menu.BottomBoard.BaseButton.gameObject);
            var categories = Menus.MenuScreensTests.Opened<BaseCategoriesScreen>(menu);
            string log = Menus.MenuScreensTests.Logged(() => Menus.MenuScreensTests.Click(categories.TrapsPlate.gameObject),
                () => menu.GetCurrentScreen() is StoreScreen && menu.IsSwitchEnabled);
            Assert.False(log.Contains("Exception"), log);
            StoreScreen store = Menus.MenuScreensTests.Opened<StoreScreen>(menu);
            Assert.Equal("traps", StoreScreen.displaySettings.categoryId);
            TrapItemPlate[] plates = store.Grid.GetComponentsInChildren<TrapItemPlate>();
            Assert.Equal(new[] { "store_trap_mine", "store_trap_slow" }, plates.Select(p => (string)p.Item.id).OrderBy(id => id));
            var page = (StoreScreenContentTrap)store.GetCurrentStoreScreenContent();
            Assert.Equal(1, page.IconContainer.childCount);
            Assert.Equal("store_trap_mine", (string)page.ItemRef.id);
            Assert.Equal("10%", page.EffectValueNormal.nonLocalizedText);

            TrapItemPlate other = plates.Single(p => p.Item.id != page.ItemRef.id);
            log = Menus.MenuScreensTests.Logged(() => Menus.MenuScreensTests.Click(other.gameObject));
            Assert.False(log.Contains("Exception"), log);
            Assert.Same(other.Item, ((StoreScreenContentTrap)store.GetCurrentStoreScreenContent()).ItemRef);
            Assert.Equal(1, page.IconContainer.childCount);
            Assert.StartsWith("5 ", page.EffectValueNormal.nonLocalizedText);
        }

        // The landing screen shows the base's name, its tier's. The tier-up is locked on the upgrade
        // screen until the tier's upgrade is bought; bought then by its plate's buy button, it raises
        // the tier (the name and the vault cap with it), and the base moves to a room set of the next
        // group.
        [Fact]
        public void TheBaseTiersUpWithItsRoomSet()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            ScreensManager menu = Menus.MenuScreensTests.MenuScene();
            var landing = (LandingScreen)menu.GetCurrentScreen();
            var inventory = Env.play.rules.gameState.Inventory;
            Assert.Equal("Hideout", landing.BaseNameLabel.nonLocalizedText);
            Assert.Equal("room_set_01", inventory.GetBaseRoomSet());
            Assert.True(Env.play.rules.IsUpgradeLocked("base_set_01", "base_tier_up_1"));

            long sc = Currencies.GetCurrencyAmount("sc");
            UpgradesScreen screen = BaseUpgradesScreen(menu);
            var tierUp = (TierUpgradePlate)screen.currentUpgradesView.TierUpgradePlate;
            Assert.True(tierUp.LockedGroup.activeSelf);
            BuyUpgrade(screen, "base_vault_cap_1");
            Assert.False(Env.play.rules.IsUpgradeLocked("base_set_01", "base_tier_up_1"));
            Assert.Equal("room_set_01", inventory.GetBaseRoomSet());
            Frames.RunUntil(() => tierUp.AvailableGroup.activeSelf, 100);
            Frames.RunUntil(() => false, 1); // its buy button takes clicks from its first frame on
            Menus.MenuScreensTests.Click(tierUp.GetComponentInChildren<StoreBuyButton>().gameObject);
            Frames.RunUntil(() => Env.play.rules.IsUpgradePurchaised("base_set_01", "base_tier_up_1"), 100);
            Assert.Equal(sc - 100 - 300, Currencies.GetCurrencyAmount("sc"));
            Menus.MenuScreensTests.Click(menu.TopBoard.BackButton);
            Menus.MenuScreensTests.Opened<LandingScreen>(menu);
            BaseDescriptor baseInfo = Env.play.GetEquippedBaseDescriptor();
            Assert.Equal(2, baseInfo.Tier);
            Assert.Equal(2, Env.play.rules.reference.GetBaseTier(inventory));
            Assert.Equal("Stronghold", landing.BaseNameLabel.nonLocalizedText);
            Assert.Equal(1100, baseInfo.vault_cap);
            Assert.Equal(1100, Env.play.rules.GetInitEconomyBaseParameter(UpgradeType.base_parameter_vault_cap));
            Assert.Equal("room_set_02", inventory.GetBaseRoomSet());
        }
    }
}
