using System.Collections.Generic;
using System.Reflection;
using Tests.Gameplay;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Tests.Play
{
    public class WeaponDamageTests : System.IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        // The sniper (50 damage, one bullet a shot), made as the player's weapon controller makes it
        // and held by the player, hits a 100-health boss: the first hit leaves him half his health,
        // the second kills him. Raycasts hit nothing here, so each hit is handed to the weapon as its
        // shot's raycast hands it on; the shot starts from the player's camera. He is one of the
        // mission's two bosses, so his death is not its closing kill (which the bullet camera shows).
        [Fact]
        public void TheSniperKillsABossOfTwiceItsDamageWithTheSecondHit()
        {
            Started.Program();
            var player = ObjectiveSuccessTests.PlayerOn(ObjectiveSuccessTests.GameplayOn("Mission_two_bosses"));
            var sniper = WeaponConfigurator.CreatePlayerWeaponInstance(
                new PlayerWeaponDescriptor(Env.play.reference.Get<PlayerWeaponRef>("weapon_sniper"), new List<WeaponUpgradeRef>()), player);
            new GameObject("camera").AddComponent<Camera>().tag = "MainCamera";
            var boss = ObjectiveSuccessTests.Enemy("drone_boss");
            Hitable body = boss.gameObject.AddComponent<Hitable>();

            Shot(sniper, body, 10f, Vector3.zero);
            Assert.Equal(50f, boss.destructible.hp);
            Assert.True(boss.destructible.enabled);
            Shot(sniper, body, 10f, Vector3.zero);
            Assert.Equal(0f, boss.destructible.hp);
            Assert.False(boss.destructible.enabled);
        }

        // A player's rifle and sniper (his equipped starters, of template_rifle and template_sniper)
        // in Mission_003, started as the campaign's fight button starts it: the room's script brings
        // a robot guard (an AI unit; no robot shield outside an invasion) and a rocket drone (a
        // machine, which it alerts a second later), and the room holds a barrel (an explosive) as
        // its scene holds it. A hit of each weapon on each takes the weapon's damage (the rifle's 15,
        // the sniper's 30) times its template's human, turrets or explosives multiplier (1 each),
        // with nothing thrown.
        [Fact]
        public void EachTemplatesHitTakesItsDamageTimesItsMultiplierForTheKindOfBody()
        {
            PlayJobsTests.StartedPastTheTutorial();
            PlayerPrefs.SetInt(typeof(ContextualTutorialStep_Rocketeer).FullName, 1); // he has had the rocketeer's lesson
            MissionEndTests.HUDHoldsItsTutorialLayer = true; // its contextual tutorials' buttons
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_003"));
            Destructible barrel = null;
            var losses = new List<string>();
            string log = Menus.MenuScreensTests.Logged(() =>
            {
                PrototypeGame.Start();
                MissionEndTests.Loaded(room =>
                {
                    EnemyRocketTests.SpawnsOnActivation(room, "robot", out _);
                    EnemyRocketTests.RocketDroneScripted(room);
                    var explosive = new GameObject("barrel");
                    explosive.transform.parent = room.transform;
                    barrel = explosive.AddComponent<ExplosiveDestructible>();
                    explosive.AddComponent<ExplosiveActor>().Type = "Barrel";
                });
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                BaseAIUnit guard = null;
                Zenmetor.ContractKiller3.Drone.Drone drone = null;
                Frames.RunUntil(() => (guard = Object.FindObjectOfType<BaseAIUnit>()) != null && (drone = Object.FindObjectOfType<Zenmetor.ContractKiller3.Drone.Drone>()) != null && drone.WasAlerted, 60);
                var weapons = GameplayController.PlayerController.WeaponController;
                foreach (var type in new[] { WeaponType.Assault, WeaponType.Sniper })
                {
                    if (weapons.CurrentWeapon.type != type) GameMessenger.Get<MessageInput>().Send(MessageInput.Type.SwitchWeapon, true); // the HUD's swap button
                    Frames.RunUntil(() => weapons.CurrentWeapon.type == type);
                    foreach (var body in new[] { guard.destructible, drone.GetComponentInChildren<Hitable>(), barrel })
                    {
                        float hp = body.destructible.hp;
                        Shot(weapons.CurrentWeapon, body, 10f, body.transform.position);
                        losses.Add(type + " " + body.destructible.GetType().Name + " " + (hp - body.destructible.hp));
                    }
                }
            });
            Assert.Equal(new[] { "Assault AIDestructible 15", "Assault MechanicalDestructible 15", "Assault ExplosiveDestructible 15",
                "Sniper AIDestructible 30", "Sniper MechanicalDestructible 30", "Sniper ExplosiveDestructible 30" }, losses);
            Assert.False(log.Contains("Exception"), log);
        }

        // A shot's hit on a body, handed on as the shot's raycast hands it on (raycasts hit nothing
        // here): the weapon's own damage call, with the distance and the hit point.
        internal static void Shot(Weapon weapon, Hitable body, float distance, Vector3 point)
        {
            typeof(Weapon).GetMethod("Damage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(weapon, new object[] { body, distance, point });
        }
    }
}
