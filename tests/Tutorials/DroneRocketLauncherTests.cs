using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.SupportDrone;
using static Tests.Menus.MenuScreensTests;
using static Tests.Tutorials.DroneTutorialsTests;

namespace Tests.Tutorials
{
    // The drone's rocket launcher, bought from its slot and flown in a mission.
    public class DroneRocketLauncherTests : System.IDisposable
    {
        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            LeaveTheMenu();
        }

        // A player past the support drone tutorial taps the base, the Drones plate and the drone's
        // rocket launcher slot: the store lists the rocket launcher and shows its page, whose buy
        // button buys it and equips it. Mission_003, played from its briefing, loads with the drone
        // and both its weapons; the launcher fires at the enemy drone that the room's script brings,
        // and the boss's death wins.
        [Fact]
        public void TheRocketLauncherBoughtFromItsSlotFiresInAMission()
        {
            PastTheSupportDroneTutorial();
            OnANetwork(); // where the store page reads the launcher's pack status

            ScreensManager menu = MenuScene();
            ClosedTheMenusDialogsUntil(() => menu.GetCurrentScreen() is LandingScreen && Object.FindObjectOfType<ModalDialogContent>() == null);

            Tap(menu.BottomBoard.BaseButton.gameObject, () => menu.GetCurrentScreen() is BaseCategoriesScreen);
            Tap(Element(TutorialElements.ItemType.Drones), () => menu.GetCurrentScreen() is SupportDroneScreen);
            string log = Logged(() => Click(menu.GetCurrentScreen().GetComponentsInChildren<SupportDroneWeaponPlate>().Single(p => p.WeaponSlotRef.id == "slot_rocket_launcher").gameObject),
                () => menu.GetCurrentScreen() is StoreScreen && menu.IsSwitchEnabled);
            var store = Assert.IsType<StoreScreen>(menu.GetCurrentScreen());
            Frames.RunUntil(() => store.GetCurrentStoreScreenContent() != null);
            Assert.Equal("drone_rocket", store.GetComponentsInChildren<BaseItemPlate>().Single().Item.item.id);
            Assert.False(log.Contains("Exception"), log);
            var page = Assert.IsType<StoreScreenContentSupportDroneWeapon>(store.GetCurrentStoreScreenContent());
            Tap(page.GetComponentsInChildren<StoreBuyButton>().Single(b => b.Currency == "hc").gameObject,
                () => Env.play.rules.GetEquippedSupportDroneWeaponsData().Count == 2);
            Assert.Equal(new[] { "drone_gun", "drone_rocket" }, Env.play.rules.GetEquippedSupportDroneWeaponsData().Select(w => (string)w.Id).OrderBy(id => id));

            // The drone's weapons are made in the level's load, where the launcher warms up its
            // rocket (the HUD's contextual tutorials, whose scene is not written, throw as in any mission).
            log = Logged(() => { Menus.MenuJobsTests.PlayedFromItsBriefing(menu, "Mission_003"); Gameplay.MissionEndTests.Loaded(Gameplay.EnemyRocketTests.RocketDroneScripted); });
            Assert.DoesNotContain("ThrowableObject", log);
            var drone = GameplayController.PlayerController.ProtagonistSupportDrone;
            Assert.Equal(2, drone.weapons.Count);
            var launcher = drone.weapons.OfType<SupportDroneWeapon_RocketLauncher_Player>().Single();
            Assert.Same(drone.Model.WeaponSlots[1], launcher.transform.parent);
            // The room's script brings an enemy drone as the player comes in; the launcher fires at it.
            GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
            Frames.RunUntil(() => launcher.ammo < launcher.ammoCapacity, 600);
            Assert.True(launcher.ammo < launcher.ammoCapacity);
            var boss = Gameplay.ObjectiveSuccessTests.Enemy("drone_boss");
            Gameplay.MissionEndTests.Hit(boss, 1000f);
            Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            Assert.True(Env.play.rules.IsMissionCompleted("Mission_003"));
        }
    }
}
