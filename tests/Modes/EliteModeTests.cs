using System;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using static Tests.Modes.EndlessModeTests;

namespace Tests.Modes
{
    // The elite mode and weapon evolution on the started program, through the calls that their
    // screens and the gameplay make.
    public class EliteModeTests : IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        static StoreItemRef Store(string id) { return Env.play.reference.Get<StoreItemRef>(id); }

        static EliteModeTutorialState TutorialState { get { return Rules.gameState.EliteModeTutorialState; } }

        // The elite tutorial starts on the menu once the mission it waits for is won: not on the menu
        // before, nor while the popup that the win brings up (an offer) is open, but once it is closed.
        // An elite mission is won: its result is the elite one, and the win is found again on the next
        // start. The tutorial's weapon evolves once the upgrade of its tier is bought, not before.
        [Fact]
        public void TheEliteTutorialStartsAnEliteMissionIsWonAndSavedAndAWeaponEvolved()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            Menus.MenuScreensTests.MenuScene();
            Frames.RunUntil(() => false, 10);
            Assert.Equal(EliteModeTutorialState.NotStarted, TutorialState);
            Win("Mission_003");
            Menus.MenuScreensTests.MenuScene();
            var popups = Resources.FindObjectsOfTypeAll<ModalDialogContent>();
            Assert.NotEmpty(popups);
            Frames.RunUntil(() => false, 10);
            Assert.Equal(EliteModeTutorialState.NotStarted, TutorialState);
            foreach (var popup in popups) popup.Destroy();
            Frames.RunUntil(() => TutorialState != EliteModeTutorialState.NotStarted, 100);
            Assert.Equal(EliteModeTutorialState.RequiredMissionsCompleted, TutorialState);
            Assert.True(Env.eliteModeTutorial.Executing);

            Win("IntroEMT");
            Started.Program(newGame: false);
            Assert.True(Rules.IsMissionCompleted("IntroEMT"));

            var rifle = Env.play.reference.Get<PlayerWeaponRef>("weapon_rifle");
            var evolution = InventoryUtils.GetWeaponTierUpgradeRef(rifle, 1);
            Env.play.BuyWeapon(Store("store_weapon_rifle"), "sc", 200, false);
            Assert.True(Rules.IsUpgradeLocked("weapon_rifle", evolution.id));
            Env.play.BuyWeaponUpgrade(rifle, Env.play.reference.Get<WeaponUpgradeRef>("rifle_damage_1"),
                Store("store_rifle_damage_1"), "sc", 100, false, null);
            Frames.RunUntil(() => Rules.IsUpgradePurchaised("weapon_rifle", "rifle_damage_1"), 100);
            Assert.Equal(UpgradeLockStatus.Unlocked, Rules.GetUpgradeLockStatus("weapon_rifle", evolution.id));
            Env.play.BuyWeaponUpgrade(rifle, evolution, Rules.GetStoreItemForWeaponUpgrade(rifle, evolution), "sc", 300, false, null);
            Frames.RunUntil(() => Rules.IsWeaponEvolved("weapon_rifle"), 100);
            Assert.True(Rules.IsWeaponEvolved("weapon_rifle"));
            Assert.Equal(2, InventoryUtils.GetWeaponEvolutionTier(Env.play.reference, Rules.gameState.Inventory.GetUpgrades("weapon_rifle")));
            Assert.Equal(1000 - 100 + 100 + 100 - 200 - 100 - 300, Rules.GetCurrencyRules().GetCurrencyAmount("sc"));
        }
    }
}
