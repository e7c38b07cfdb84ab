using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

namespace Tests.Menus
{
    public class StoreScreenTests : System.IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        // The equipment store, made from its prefab as ScreensManager makes a screen, opens on its armor
        // tab and lays out its big plates; the plate's buy button buys the armor through Env.play.
        // With too little money the buy is refused with its dialog, nothing changes, and the button
        // takes the next click.
        [Fact]
        public void TheEquipmentStoresBuyButtonBuysTheArmor()
        {
            Started.Program();
            // The new game goes on into the first tutorial mission, whose level load clears the scene.
            float started = Time.time;
            Frames.RunUntil(() => Time.time - Time.timeSinceLevelLoad > started);
            var inventory = Env.play.rules.gameState.Inventory;
            long sc = inventory.GetCurrencyAmount("sc");
            var screen = (EquipmentStoreScreen)UIElement.CreateNGUI<BaseScreen>(
                "GUI/Menu/Prefabs/Screens/" + typeof(EquipmentStoreScreen).Name, new GameObject("GUI").transform);
            StoreBuyButton buy = null;
            Frames.RunUntil(() => (buy = screen.GetComponentInChildren<StoreBuyButton>()) != null);
            Frames.RunUntil(() => false, 6); // in the tutorial a new button takes clicks after 5 frames

            var currencies = Env.play.rules.GetCurrencyRules();
            currencies.ConsumeCurrency("sc", sc - 299); // the armor costs 300
            int dialogs = Resources.FindObjectsOfTypeAll<StandardDialog>().Length;
            buy.SendMessage("OnClick");
            Assert.False(inventory.HasArmor("armor_light"));
            Assert.Equal(299, inventory.GetCurrencyAmount("sc"));
            Assert.Equal(dialogs + 1, Resources.FindObjectsOfTypeAll<StandardDialog>().Length);
            currencies.AddCurrency("sc", sc - 299);

            buy.SendMessage("OnClick");
            Assert.True(inventory.HasArmor("armor_light"));
            Assert.Equal(sc - 300, inventory.GetCurrencyAmount("sc"));
        }
    }
}
