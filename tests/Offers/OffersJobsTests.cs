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
