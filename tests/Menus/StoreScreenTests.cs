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
            WeaponItemPlate sniper = null;
            foreach (float at in new[] { 0f, 0.5f, 1f }) // the player scrolls the list to its plate
            {
                store.ScrollBar.value = at;
                Frames.RunUntil(() => false, 2);
                if ((sniper = store.GetComponentsInChildren<WeaponItemPlate>().SingleOrDefault(p => p.Item.id == "store_weapon_sniper")) != null)
                    break;
            }
            Click(sniper.gameObject);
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
    }
}
