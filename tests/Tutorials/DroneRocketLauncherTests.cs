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
        // and both its weapons; they fire at the enemy drone that the room's script brings, each at
        // its rate: in six seconds the drone gun (300 rounds a minute) fires some 25 shots, a frame
        // between them aside, and the launcher (60 a minute) 5 or 6 rockets, not one a frame. A shot
        // of the gun, fused to level 2 by the tutorial, takes its level row's 20 from the enemy's
        // 100, a rocket of the new launcher its level 1 row's 30; the drone's weapons throw nothing,
        // and the boss's death wins.
        [Fact]
        public void TheRocketLauncherBoughtFromItsSlotFiresInAMission()
        {
            ScreensManager menu = InTheMenuPastTheSupportDroneTutorial();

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
            // The room's script brings an enemy drone as the player comes in; the weapons fire at it.
            var gun = drone.weapons.OfType<SupportDroneWeapon_Minigun_Player>().Single();
            long shots = 0, rockets = 0;
            log = Logged(() =>
            {
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                Frames.RunUntil(() => launcher.ammo < launcher.ammoCapacity, 600);
                long shotsBefore = gun.ammoCapacity - gun.ammo, rocketsBefore = launcher.ammoCapacity - launcher.ammo;
                Frames.RunUntil(() => false, 6 * 30);
                shots = gun.ammoCapacity - gun.ammo - shotsBefore;
                rockets = launcher.ammoCapacity - launcher.ammo - rocketsBefore;
            });
            Assert.InRange(shots, 24, 30);
            Assert.InRange(rockets, 5, 6);
            Assert.True(!log.Contains("SupportDrone"), log);
            // Raycasts hit nothing here and no rocket flies: the gun's shot is handed on as its
            // raycast hands on the enemy's body, and a rocket that left the launcher strikes a metre
            // short of him, within its blast (2 m).
            var enemy = Object.FindObjectOfType<Zenmetor.ContractKiller3.Drone.Drone>();
            Assert.Equal(100f, enemy.destructible.hp);
            Play.WeaponDamageTests.Shot(gun, enemy.GetComponentInChildren<Zenmetor.Destructible.Hitable>(), 10f, enemy.aimPoint);
            Assert.Equal(80f, enemy.destructible.hp);
            var rocket = Object.FindObjectsOfType<LawRocketObject>().OrderBy(r => Vector3.Distance(r.transform.position, launcher.transform.position)).First();
            rocket.transform.position = enemy.aimPoint + (launcher.transform.position - enemy.aimPoint).normalized; // a metre short, in its blast
            rocket.gameObject.SendMessage("OnCollisionEnter", new Collision());
            Assert.Equal(50f, enemy.destructible.hp);
            var boss = Gameplay.ObjectiveSuccessTests.Enemy("drone_boss");
            Gameplay.MissionEndTests.Hit(boss, 1000f);
            Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            Assert.True(Env.play.rules.IsMissionCompleted("Mission_003"));
        }
    }
}
