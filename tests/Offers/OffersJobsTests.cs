using System;
using System.Linq;
using Services;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Offers
{
    // Offers, drops, achievements, subscriptions, timed deals and items and item packs on the
    // started program, each from the call its screen or service makes, on the offline reference rows.
    public class OffersJobsTests : System.IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        static PlayRules Rules { get { return Env.play.rules; } }
        static T Ref<T>(string id) where T : EntityRef { return Env.play.reference.Get<T>(id); }

        static long Amount(string currency) { return Rules.GetCurrencyRules().GetCurrencyAmount(currency); }

        // A mission is started from its fight button and won, as its gameplay ends it.
        static void WinMission(string id)
        {
            Play.PlayJobsTests.Play(id, true);
        }

        // The buy button that a plate under this object made.
        static StoreBuyButton BuyButton(Component plate)
        {
            return plate.GetComponentInChildren<StoreBuyButton>();
        }

        // Winning the mission that a limited-time offer names starts the offer for its hours; the
        // landing screen's popup shows its two packs, once. The player buys one from its plate at
        // its deal price, which closes the dialog and ends the offer, since that pack holds no
        // weapon the player lacks any more.
        [Fact]
        public void AWonMissionStartsALimitedTimeOfferWhosePackIsBoughtFromItsDialog()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            Assert.Null(Env.offers.GetActiveLimitedTimeOffer());
            WinMission("Mission_003");
            Assert.Equal("lto_mission_003", Env.offers.GetActiveLimitedTimeOffer().id);
            TimeSpan left;
            Assert.True(Env.offers.HasActualLimitedTimeOffer(out left));
            Assert.InRange(left.TotalHours, 47.9, 48);

            Env.offers.TryShowLimitedTimeOfferPopup();
            Env.offers.TryShowLimitedTimeOfferPopup();
            var dialog = Assert.Single(Resources.FindObjectsOfTypeAll<LimitedTimeOfferDialog>());
            var plates = dialog.GetComponentsInChildren<ItemPackContentPlate>();
            Assert.Equal(new[] { "pack_starter", "pack_arsenal" }, plates.Select(p => (string)p.Item.id));
            Assert.Single(plates[1].GetComponentsInChildren<ItemPackContentWeaponPlate>());
            Assert.Single(plates[1].GetComponentsInChildren<ItemPackContentCountablePlate>());
            Assert.Equal("20", BuyButton(plates[1]).CurrencyAmountLabel.nonLocalizedText);

            long hc = Amount("hc");
            Frames.RunUntil(() => false, 1);
            BuyButton(plates[1]).OnButtonClicked();
            Frames.RunUntil(() => dialog == null, 100);
            Assert.True(dialog == null);
            Assert.Single(Resources.FindObjectsOfTypeAll<StoryDialog>()).OnContinue();
            Assert.True(Rules.gameState.Inventory.HasWeapon("weapon_rifle"));
            Assert.Equal(hc - 20, Amount("hc"));
            Assert.Null(Env.offers.GetActiveLimitedTimeOffer());
        }

        // A weapon upgrade with a timer on its store row is bought from the upgrade screen: it is
        // watched for that time and in force once it is over, also when the program was started
        // again on the saved game and soft-restarted meanwhile.
        [Fact]
        public void ATimedUpgradeIsInForceWhenItsTimeIsUpAfterARestart()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            Env.play.BuyWeapon(Ref<StoreItemRef>("store_weapon_rifle"), "sc", 200, false);
            Env.play.BuyWeaponUpgrade(Ref<PlayerWeaponRef>("weapon_rifle"), Ref<WeaponUpgradeRef>("rifle_clip_1"),
                Ref<StoreItemRef>("store_rifle_clip_1"), "sc", 100, false, null);
            Frames.RunUntil(() => Rules.GetWatchdogItem("weapon_rifle;rifle_clip_1") != null, 50);
            Assert.False(Rules.IsUpgradePurchaised("weapon_rifle", "rifle_clip_1"));
            Assert.InRange(Env.watchdog.GetSecondsToEndWatchdog("weapon_rifle;rifle_clip_1"), 1f, 2f);

            Started.Program(newGame: false);
            Assert.InRange(Env.watchdog.GetSecondsToEndWatchdog("weapon_rifle;rifle_clip_1"), 0.1f, 2f);
            Env.shouldSoftRestart = true;
            Frames.RunUntil(() => Env.flags.Has(EnvFlags.GameAfterSoftRestart) && Env.flags.Has(EnvFlags.GameStarted));
            Assert.False(Rules.IsUpgradePurchaised("weapon_rifle", "rifle_clip_1"));
            Frames.RunUntil(() => Rules.IsUpgradePurchaised("weapon_rifle", "rifle_clip_1"), 120);

            Assert.True(Rules.IsUpgradePurchaised("weapon_rifle", "rifle_clip_1"));
            Assert.Null(Rules.GetWatchdogItem("weapon_rifle;rifle_clip_1"));
            Assert.Equal(1000 - 200 - 100, Rules.GetCurrencyRules().GetCurrencyAmount("sc"));
        }
    }
}
