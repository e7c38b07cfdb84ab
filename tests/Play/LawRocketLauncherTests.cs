using System.Linq;
using Tests.Gameplay;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Tests.Play
{
    public class LawRocketLauncherTests : System.IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        // The LAW, which the player's weapon controller adds to every loadout, fires a rocket of the
        // player's law_rocket stock (one, given as the rocket tutorial gives it) from its scope: the
        // HUD's rocket button, then fire. In Mission_003 the room's script brings a robot guard (an
        // AI unit, 500 health) and a rocket drone (a machine, 100), beside a barrel that the room's
        // scene holds (an explosive, 100). Raycasts hit nothing here and no rocket flies: the rocket
        // that left the launcher strikes a metre short of them, and its blast (the law_rocket row:
        // damage 100, radius 5) takes 100 x its human multiplier (1) from the guard, 100 x its
        // turrets multiplier from the drone and 100 x its explosives multiplier from the barrel;
        // the stock is spent, and nothing is thrown.
        [Fact]
        public void TheLawsRocketHurtsAnAIUnitAMachineAndAnExplosiveByItsMultipliers()
        {
            PlayJobsTests.StartedPastTheTutorial();
            Env.play.rules.gameState.Inventory.AddCountableItem(CountableItemType.law_rocket, 1);
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_003"));
            PrototypeGame.Start();
            PlayerPrefs.SetInt(typeof(ContextualTutorialStep_Rocketeer).FullName, 1); // the rocketeer's lesson had
            MissionEndTests.HUDHoldsItsTutorialLayer = true; // its contextual tutorials' buttons
            ExplosiveActor barrel = null;
            BaseAIUnit guard = null;
            Zenmetor.ContractKiller3.Drone.Drone drone = null;
            string log = Menus.MenuScreensTests.Logged(() =>
            {
                MissionEndTests.Loaded(room =>
                {
                    EnemyRocketTests.SpawnsOnActivation(room, "robot", out _);
                    EnemyRocketTests.RocketDroneScripted(room);
                    barrel = new GameObject("barrel", typeof(ExplosiveDestructible), typeof(ExplosiveActor)).GetComponent<ExplosiveActor>();
                    barrel.transform.parent = room.transform;
                    barrel.transform.position = new Vector3(1, 3, 15); // beside the units' nodes
                });
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                Frames.RunUntil(() => (guard = Object.FindObjectOfType<BaseAIUnit>()) != null && (drone = Object.FindObjectOfType<Zenmetor.ContractKiller3.Drone.Drone>()) != null);
                Frames.RunUntil(() => drone.WasAlerted);
                Frames.RunUntil(() => false, 30);
                var weapons = GameplayController.PlayerController.WeaponController;
                GameMessenger.Get<MessageInput>().Send(MessageInput.Type.UseLawRocket, true); // the HUD's rocket button
                Frames.RunUntil(() => weapons.CurrentWeapon.type == WeaponType.LawRocketLauncher);
                GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, true);
                Frames.RunUntil(() => weapons.GetCurrentWeaponAmmo() == 0);
                GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
                Frames.RunUntil(() => false, 10);
                var camera = GameplayController.PlayerController.PlayerCameraController.Camera.transform.position;
                var rocket = Object.FindObjectsOfType<LawRocketObject>().OrderBy(r => Vector3.Distance(r.transform.position, camera)).First();
                rocket.transform.position = guard.transform.position + (rocket.transform.position - guard.transform.position).normalized; // a metre short, in its blast
                rocket.gameObject.SendMessage("OnCollisionEnter", new Collision());
                Frames.RunUntil(() => false, 30);
            });
            Assert.IsType<AIDestructible>(guard.destructible);
            Assert.Equal(500f - 100f * 1, guard.destructible.hp);
            Assert.IsType<MechanicalDestructible>(drone.destructible);
            Assert.Equal(100f - 100f * 1, drone.destructible.hp);
            Assert.Equal(100f - 100f * 1, barrel.destructible.hp);
            Assert.Equal(0, Env.play.rules.GetAmount(CountableItemType.law_rocket));
            Assert.False(log.Contains("Exception"), log);
        }
    }
}
