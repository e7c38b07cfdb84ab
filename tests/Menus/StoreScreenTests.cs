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
        // a click on the sniper's plate shows its page, whose buy button buys it through Env.play.
        // With too little money the buy offers to pay the lack in hard currency; the player closes
        // that dialog: nothing changes, and the button takes the next click.
        [Fact]
        public void TheStoreScreensBuyButtonBuysTheSelectedWeapon()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            var inventory = Env.play.rules.gameState.Inventory;
            Click(menu.BottomBoard.StoreButton.gameObject);
            var categories = Opened<StoreCategoriesScreen>(menu);
            Click(categories.transform.Find("WeaponsPlate").gameObject);
            var store = Opened<StoreScreen>(menu);
            Assert.Equal("weapons", StoreScreen.displaySettings.categoryId);
            Frames.RunUntil(() => false, 1); // it selects the best item the player has of them
            Click(Plate(store, "store_weapon_sniper").gameObject);
            Frames.RunUntil(() => false, 1); // its page's new buy button takes clicks from the next frame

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

        // The player scrolls the store's list to the item's plate.
        static BaseItemPlate Plate(StoreScreen store, string id)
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
        // but not put into the drone's slots, and its page's equip button is refused with the
        // page's dialog (no slot for its type), whose continue button closes it.
        [Fact]
        public void ADroneWeaponBoughtWithNoDroneIsRefusedItsSlot()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            var inventory = Env.play.rules.gameState.Inventory;
            Click(menu.BottomBoard.StoreButton.gameObject);
            Click(Opened<StoreCategoriesScreen>(menu).transform.Find("WeaponsPlate").gameObject);
            var store = Opened<StoreScreen>(menu);
            Frames.RunUntil(() => false, 1);
            Click(Plate(store, "store_drone_rocket").gameObject);
            Frames.RunUntil(() => false, 1);
            Click(store.GetCurrentStoreScreenContent().GetComponentsInChildren<StoreBuyButton>().Single(b => b.Currency == "hc").gameObject);
            Frames.RunUntil(() => inventory.HasSupportDroneWeaponsWithId("drone_rocket"));
            Assert.True(inventory.HasSupportDroneWeaponsWithId("drone_rocket"));
            Assert.Empty(inventory.GetEquippedSupportDroneWeaponsIndexes());

            Frames.RunUntil(() => false, 30); // the store's list is built again
            Click(Plate(store, "store_drone_rocket").gameObject);
            Frames.RunUntil(() => false, 1);
            Click(store.GetCurrentStoreScreenContent().GetComponent<StoreScreenContentSupportDroneWeapon>().EquipButton);
            var refused = Object.FindObjectOfType<GirlStandardDialog>();
            Assert.Equal("LID_DRONE_WEAPON_SLOT_UNAVAILABLE_TITLE", refused.Title.nonLocalizedText);
            Click(refused.Button2);
            Frames.RunUntil(() => refused == null);
            Assert.Empty(inventory.GetEquippedSupportDroneWeaponsIndexes());
            Assert.IsType<StoreScreen>(menu.GetCurrentScreen());
        }
    }
}
