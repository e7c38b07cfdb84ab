using System.Linq;
using Services;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Events
{
    // The events of the reference rows on the started program, each through the calls its screen or
    // service makes.
    public class EventJobsTests : System.IDisposable
    {
        GameObject _menu;

        public void Dispose()
        {
            if (_menu == null) return;
            typeof(ScreensManager).GetProperty("Instance").SetValue(null, null);
            Object.DestroyImmediate(_menu);
            Started.Stop();
        }

        static PlayRules Rules { get { return Env.play.rules; } }
        static StoreItemRef Store(string id) { return Env.play.reference.Get<StoreItemRef>(id); }
        static long Amount(string currency) { return Rules.GetCurrencyRules().GetCurrencyAmount(currency); }

        // A player past the main tutorial, in the menu: the menu scene's root holds the screens manager
        // (kept from starting, as its first screen is not written).
        void InTheMenuPastTheTutorial()
        {
            Started.Program();
            Env.play.SetTutorialStep(TutorialData.Step.Completed, true);
            ((CGSOffline)Env.cgs).SaveOfflineGame();
            Started.Program(newGame: false);
            _menu = new GameObject("Menu");
            Object.DontDestroyOnLoad(_menu);
            var screens = _menu.AddComponent<ScreensManager>();
            screens.enabled = false;
            typeof(ScreensManager).GetProperty("Instance").SetValue(null, screens);
            Frames.RunUntil(() => ScreensManager.IsInMenu());
        }

        // The VIP event counts the hard currency spent in the store: a purchase for soft currency does
        // not move it, one for hard currency starts it and moves it on, and each goal passed is
        // verified back in the menu, paid with its currency and store items and shown in its dialog.
        [Fact]
        public void SpendingHardCurrencyInTheStoreMovesTheVIPEventAndPaysItsRewards()
        {
            InTheMenuPastTheTutorial();
            long sc = Amount("sc");
            Env.play.BuyCountable(Store("store_medkit"), "sc", 50, false);
            Assert.Equal(0, Env.play.GetCurrentVIPEventHCSpent());

            Env.play.BuyCountable(Store("store_one_energy_recharger"), "hc", 5, false);
            Env.play.BuyCountable(Store("store_one_energy_recharger"), "hc", 5, false);
            Assert.Equal(10, Env.play.GetCurrentVIPEventHCSpent());
            Frames.RunUntil(() => Object.FindObjectOfType<VIPEventRewardDialog>() != null);
            Assert.Equal("10", Object.FindObjectOfType<VIPEventRewardDialog>().Hc.nonLocalizedText);
            Assert.Equal(sc - 50 + 100, Amount("sc"));
            Assert.Equal(1, Rules.gameState.Inventory.GetCountableItemCount("energy_small"));

            Env.play.BuyItemPack(Env.play.reference.Get<ItemPackRef>("pack_starter"), "hc", 12, false);
            Assert.Equal(22, Env.play.GetCurrentVIPEventHCSpent());
            Frames.RunUntil(() => Rules.gameState.PlayerData.PendingVIPEventRewards.Count == 0);
            Assert.Equal(sc - 50 + 100 + 500 + 200, Amount("sc"));
            Assert.Equal(3 + 3, Rules.gameState.Inventory.GetCountableItemCount("medkit"));
            Assert.Equal(new[] { "10", "20" }, Resources.FindObjectsOfTypeAll<VIPEventRewardDialog>()
                .Select(d => d.Hc.nonLocalizedText).Where(hc => hc != null).OrderBy(hc => hc));
        }
    }
}
