using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Menus
{
    public class StoreScreenTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        // The store tab opens the store's categories, the weapons tile the store on its weapons, and
        // a click on the weapon's plate shows its page.
        internal static StoreScreen WeaponPage(ScreensManager menu, string storeItemId)
        {
            Click(menu.BottomBoard.StoreButton.gameObject);
            var categories = Opened<StoreCategoriesScreen>(menu);
            Click(categories.transform.Find("WeaponsPlate").gameObject);
            var store = Opened<StoreScreen>(menu);
            Assert.Equal("weapons", StoreScreen.displaySettings.categoryId);
            Frames.RunUntil(() => false, 1); // it selects the best item the player has of them
            Click(Plate(store, storeItemId).gameObject);
            Frames.RunUntil(() => false, 1); // its page's new buy button takes clicks from the next frame
            return store;
        }

        // The sniper's page in the store: its buy button buys it through Env.play.
        // With too little money the buy offers to pay the lack in hard currency; the player closes
        // that dialog: nothing changes, and the button takes the next click.
        [Fact]
        public void TheStoreScreensBuyButtonBuysTheSelectedWeapon()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            var inventory = Env.play.rules.gameState.Inventory;
            var store = WeaponPage(menu, "store_weapon_sniper");

            long sc = inventory.GetCurrencyAmount("sc");
            long price = Env.play.reference.Get<StoreItemRef>("store_weapon_sniper").mainPrice;
            var currencies = Env.play.rules.GetCurrencyRules();
            currencies.ConsumeCurrency("sc", sc - price + 1);
            StoreBuyButton buy = store.GetCurrentStoreScreenContent().GetComponentInChildren<StoreBuyButton>();
            Click(buy.gameObject);
            Assert.False(inventory.HasWeapon("weapon_sniper"));
            Assert.Equal(price - 1, inventory.GetCurrencyAmount("sc"));
            var refused = Object.FindObjectOfType<CurrencyConversionDialog>();
            Click(refused.transform.Find("CloseButton").gameObject);
            Frames.RunUntil(() => refused == null);
            Assert.True(refused == null);

            currencies.AddCurrency("sc", sc - price + 1);
            Click(buy.gameObject);
            Frames.RunUntil(() => inventory.HasWeapon("weapon_sniper"));
            Assert.True(inventory.HasWeapon("weapon_sniper"));
            Assert.Equal(sc - price, inventory.GetCurrencyAmount("sc"));
        }

        // A weapon bought from its store page is announced by the new weapon's dialog, which offers
        // its share. Shared with no network, the share is refused with an error that the player
        // closes, and the dialog stays; its continue button closes it on the store's weapons.
        [Fact]
        public void TheNewWeaponsDialogOffersItsShare()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            var store = WeaponPage(menu, "store_weapon_rifle");
            Click(store.GetCurrentStoreScreenContent().GetComponentInChildren<StoreBuyButton>().gameObject);
            var dialog = MenuJobsTests.Shown<Zenmetor.ContractKiller3.Facebook.NewWeaponDialog>();
            Assert.Equal("LID_WEAPON_RIFLE", dialog.weaponTitle.nonLocalizedText);
            Click(MenuJobsTests.Button(dialog, "shareButton"));
            var refused = MenuJobsTests.Shown<StandardDialog>();
            Assert.StartsWith("NETWORK ERROR HAS OCCURRED", refused.Message.nonLocalizedText);
            Click(MenuJobsTests.Button(refused, "OkGroup/ButtonOK"));
            Frames.RunUntil(() => refused == null);
            Assert.True(dialog != null && dialog.shareButton.activeSelf);

            Click(MenuJobsTests.Button(dialog, "buttons/ContinueButton"));
            Frames.RunUntil(() => dialog == null);
            Assert.True(dialog == null);
            Assert.Same(store, Opened<StoreScreen>(menu));
            Assert.Equal("weapons", StoreScreen.displaySettings.categoryId);
        }
    

        // The player leaves the game and comes back to it three times; offline, each resume restarts
        // the session. Bought then, a base set is equipped (not before it is bought), and the rifle
        // bought from its store page is equipped by the page at once: the store asks the session's
        // own rules alone, not the ones of the sessions before.
        [Fact]
        public void ItemsBoughtAfterResumesAreEquipped()
        {
            StartedPastTheTutorial();
            for (int i = 0; i < 3; i++)
            {
                Env.OnApplicationPause(true);
                Env.OnApplicationPause(false);
                Frames.RunUntil(() => !Env.flags.Has(EnvFlags.GameStarted), 5);
                Frames.RunUntil(() => Env.flags.Has(EnvFlags.GameStarted));
                Assert.True(Env.flags.Has(EnvFlags.GameAfterSoftRestart) && Env.flags.Has(EnvFlags.GameStarted));
            }
            var inventory = Env.play.rules.gameState.Inventory;
            Env.play.EquipItem("base_set_02");
            Assert.Equal("base_set_01", inventory.GetEquippedBaseUnitSet());
            Env.play.BuyBaseUnitSet(Env.play.reference.Get<StoreItemRef>("store_base_set_02"), "sc", 100, false);
            Env.play.EquipItem("base_set_02");
            Assert.Equal("base_set_02", inventory.GetEquippedBaseUnitSet());

            ScreensManager menu = MenuScene();
            var store = WeaponPage(menu, "store_weapon_rifle");
            Click(store.GetCurrentStoreScreenContent().GetComponentInChildren<StoreBuyButton>().gameObject);
            Frames.RunUntil(() => inventory.HasWeapon("weapon_rifle"));
            Assert.True(inventory.HasWeapon("weapon_rifle"));
            Assert.Contains("weapon_rifle", inventory.GetEquippedWeaponIds());
        }

        // The player scrolls the store's list to the item's plate.
        internal static BaseItemPlate Plate(StoreScreen store, string id)
        {
            BaseItemPlate plate = null;
            foreach (float at in new[] { 0f, 0.5f, 1f })
            {
                store.ScrollBar.value = at;
                Frames.RunUntil(() => false, 2);
                if ((plate = store.GetComponentsInChildren<BaseItemPlate>().SingleOrDefault(p => p.Item.id == id)) != null)
                    break;
            }
            return plate;
        }

        // A player with no support drone buys a drone weapon from the weapons store: it is bought
        // but not put into the drone's slots, and the store stays open.
        [Fact]
        public void ADroneWeaponBoughtWithNoDroneIsRefusedItsSlot()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            var inventory = Env.play.rules.gameState.Inventory;
            var store = WeaponPage(menu, "store_drone_rocket");
            Click(store.GetCurrentStoreScreenContent().GetComponentsInChildren<StoreBuyButton>().Single(b => b.Currency == "hc").gameObject);
            Frames.RunUntil(() => inventory.HasSupportDroneWeaponsWithId("drone_rocket"));
            Assert.True(inventory.HasSupportDroneWeaponsWithId("drone_rocket"));
            Frames.RunUntil(() => false, 30); // the store's list is built again
            Assert.Empty(inventory.GetEquippedSupportDroneWeaponsIndexes());
            Assert.IsType<StoreScreen>(menu.GetCurrentScreen());
        }

        // The store tab opens the store's categories, their equipment plate the equipment store, and a
        // tap on one of its tabs (KnivesTab, GrenadesTab, RocketsTab, MedkitsTab) shows that category's
        // plates: the store item's one.
        internal static BigItemPlate EquipmentPlate(ScreensManager menu, string tab, string storeItemId)
        {
            if (!(menu.GetCurrentScreen() is EquipmentStoreScreen))
            {
                Click(menu.BottomBoard.StoreButton.gameObject);
                Click(Opened<StoreCategoriesScreen>(menu).EquipmentPlate.gameObject);
            }
            var store = Opened<EquipmentStoreScreen>(menu);
            Click(store.CategoriesControl.transform.Find(tab).gameObject);
            BigItemPlate plate = null;
            Frames.RunUntil(() => (plate = store.ItemsCenterer.GetComponentsInChildren<BigItemPlate>().SingleOrDefault(p => p.Item.id == storeItemId)) != null);
            Assert.True(plate != null, storeItemId + " is not on " + tab);
            Frames.RunUntil(() => false, 1); // its buy button takes clicks from the next frame
            return plate;
        }

        // The equipment store sells the throwables and the medkit on their tabs: a LAW rocket bought by
        // its plate's buy button on the rockets tab, then three medkits on the medkits tab. With too
        // little sc the medkit's buy offers to pay the lack in hc; the player closes that dialog and
        // nothing is bought, and the button takes the next tap.
        [Fact]
        public void TheEquipmentStoreSellsARocketAndMedkitsOnTheirTabs()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            var inventory = Env.play.rules.gameState.Inventory;
            var currencies = Env.play.rules.GetCurrencyRules();
            long sc = inventory.GetCurrencyAmount("sc");
            string log = Logged(() => Click(EquipmentPlate(menu, "RocketsTab", "store_law_rocket").GetComponentInChildren<StoreBuyButton>().gameObject));
            Assert.DoesNotContain("Exception", log);
            Assert.Equal(1, inventory.GetCountableItemCount("law_rocket"));
            Assert.Equal(sc - 100, inventory.GetCurrencyAmount("sc"));

            StoreBuyButton buy = EquipmentPlate(menu, "MedkitsTab", "store_medkit").GetComponentInChildren<StoreBuyButton>();
            currencies.ConsumeCurrency("sc", sc - 100 - 49);
            Click(buy.gameObject);
            var refused = Object.FindObjectOfType<CurrencyConversionDialog>();
            Click(refused.transform.Find("CloseButton").gameObject);
            Frames.RunUntil(() => refused == null);
            Assert.Equal(0, inventory.GetCountableItemCount("medkit"));
            Assert.Equal(49, inventory.GetCurrencyAmount("sc"));

            currencies.AddCurrency("sc", 1);
            log = Logged(() => Click(buy.gameObject));
            Assert.DoesNotContain("Exception", log);
            Assert.Equal(3, inventory.GetCountableItemCount("medkit"));
            Assert.Equal(0, inventory.GetCurrencyAmount("sc"));
        }
    }
}
