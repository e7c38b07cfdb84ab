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

        // On the menu the rifle's upgrades screen shows its evolution locked until the upgrade of its
        // tier is bought there; its evolve plate then evolves it, and the evolution's result shows.
        // The elite tutorial starts on the menu once the mission it waits for is won: not before, nor
        // while the popup that the win brings up (an offer) is open, but once it is closed. An elite
        // mission is won: its result is the elite one, and the win is found again on the next start.
        [Fact]
        public void AWeaponIsEvolvedTheEliteTutorialStartsAndAnEliteMissionIsWonAndSaved()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            Env.play.BuyWeapon(Store("store_weapon_rifle"), "sc", 200, false);
            ScreensManager menu = Menus.MenuScreensTests.MenuScene();
            menu.SwitchTo<UpgradesScreen>(s => s.Init(Env.player.GetWeapon("weapon_rifle")));
            Frames.RunUntil(() => menu.GetCurrentScreen() is UpgradesScreen && menu.IsSwitchEnabled);
            Assert.True(menu.IsSwitchEnabled);
            var screen = (UpgradesScreen)menu.GetCurrentScreen();
            var evolve = (TierUpgradePlate)screen.currentUpgradesView.TierUpgradePlate;
            Assert.True(evolve.LockedGroup.activeSelf);
            screen.Buy(Env.play.reference.Get<WeaponUpgradeRef>("rifle_damage_1"), Store("store_rifle_damage_1"), "sc", 100, false);
            Frames.RunUntil(() => evolve.AvailableGroup.activeSelf, 100);
            Frames.RunUntil(() => false, 1); // its buy button takes clicks from its first frame on
            evolve.GetComponentInChildren<StoreBuyButton>().OnButtonClicked();
            EvolutionResultDialog result = null;
            Frames.RunUntil(() => (result = UnityEngine.Object.FindObjectOfType<EvolutionResultDialog>()) != null, 100);
            Assert.True(Rules.IsWeaponEvolved("weapon_rifle"));
            result.OnClose();
            Assert.Equal(2, InventoryUtils.GetWeaponEvolutionTier(Env.play.reference, Rules.gameState.Inventory.GetUpgrades("weapon_rifle")));
            Assert.Equal(1000 - 100 - 200 - 100 - 300, Rules.GetCurrencyRules().GetCurrencyAmount("sc"));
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
        }
    }
}
