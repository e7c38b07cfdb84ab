using System.Collections.Generic;
using System.Linq;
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
        // hit the robot guard, the rocket drone and the barrel of Mission_003: a hit of each weapon
        // on each takes the weapon's damage (the rifle's 15, the sniper's 30) times its template's
        // human, turrets or explosives multiplier (1 each), with nothing thrown.
        [Fact]
        public void EachTemplatesHitTakesItsDamageTimesItsMultiplierForTheKindOfBody()
        {
            PlayJobsTests.StartedPastTheTutorial();
            var losses = new List<string>();
            string log = FoughtInMission_003((guard, drone, barrel) =>
            {
                var weapons = GameplayController.PlayerController.WeaponController;
                foreach (var type in new[] { WeaponType.Assault, WeaponType.Sniper })
                {
                    if (weapons.CurrentWeapon.type != type) GameMessenger.Get<MessageInput>().Send(MessageInput.Type.SwitchWeapon, true); // the HUD's swap button
                    Frames.RunUntil(() => weapons.CurrentWeapon.type == type);
                    foreach (var body in new[] { guard.destructible, drone.GetComponentInChildren<Hitable>(), barrel.destructible })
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

        // Mission_003's robot guard, brought by the room's script, holds the gun its rows give
        // (guard_robot_template: 120 shots a minute, a clip of 10; guard_guardian_1: 10 damage, 2
        // through cover): in cover, where the level puts the player, its hit takes 2 off, out of it
        // 10, and back in cover 2 again.
        [Fact]
        public void TheRobotGuardsHitTakesItsDamageInTheOpenAndItsCoverDamageInCover()
        {
            PlayJobsTests.StartedPastTheTutorial();
            AIWeapon gun = null;
            var losses = new List<float>();
            string log = FoughtInMission_003((guard, drone, barrel) =>
            {
                gun = guard.weapon;
                losses = ShotInCoverInTheOpenAndInCover(gun);
            });
            Assert.Equal(0.5f, gun.shotInterval);
            Assert.Equal(10L - 3, gun.ammo);
            Assert.Equal(new[] { 2f, 10f, 2f }, losses);
            Assert.False(log.Contains("Exception"), log);
        }

        // Mission_boss_elite_01, the elite chapter's boss mission, played as the briefing's fight
        // button starts it: the room's spawn brings its boss (guard_boss_1), whose gun takes its
        // row's elite damage off the player, 2 in cover, 10 in the open, 2 in cover again.
        [Fact]
        public void TheEliteBossesHitTakesItsEliteDamageInTheOpenAndItsEliteCoverDamageInCover()
        {
            PlayJobsTests.StartedPastTheTutorial();
            MissionEndTests.HUDHoldsItsTutorialLayer = true; // its contextual tutorials' buttons
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_boss_elite_01"));
            BaseAIUnit boss = null;
            var losses = new List<float>();
            string log = Menus.MenuScreensTests.Logged(() =>
            {
                PrototypeGame.Start();
                MissionEndTests.Loaded();
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                Frames.RunUntil(() => (boss = Object.FindObjectOfType<BaseAIUnit>()) != null, 60);
                losses = ShotInCoverInTheOpenAndInCover(boss.weapon);
            });
            Assert.True(PrototypeGame.Mission.IsElite);
            Assert.Equal("guard_boss_1", (string)boss.GetConfigRef().id);
            Assert.Equal(new[] { 2f, 10f, 2f }, losses);
            Assert.DoesNotMatch("(?m)^Exception:", log); // analytics logs a handled one: the mission's id holds no number
        }

        // An enemy's gun shoots the player in cover, where the level puts him, out of it (the HUD's
        // Crouch button stands him up) and back in cover (the Crouch button again); what each hit
        // took off. Its shooting sequence waits for its model's animator, which the engine stand-in
        // never readies, so its shots are made as the sequence makes them, at the player (a round
        // spent each), and their hit on his body handed on as the shot's raycast hands it on (to his
        // body, which its collider makes a target).
        static List<float> ShotInCoverInTheOpenAndInCover(AIWeapon gun)
        {
            var losses = new List<float>();
            var player = GameplayController.PlayerController.Protagonist;
            foreach (bool covering in new[] { true, false, true })
            {
                if (covering != player.IsCovering) GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Crouch); // the HUD's Crouch button
                Frames.RunUntil(() => player.IsCovering == covering && !GameplayController.PlayerController.PlayerInTransitionState(), 60);
                Assert.Equal(covering, player.IsCovering);
                losses.Add(ShotAtThePlayer(gun));
            }
            return losses;
        }

        // An enemy gun's shot at the player, made as its shooting sequence makes it, and its hit on his
        // body handed on; what it took off.
        internal static float ShotAtThePlayer(AIWeapon gun)
        {
            var player = GameplayController.PlayerController.Protagonist;
            var hit = new RaycastHit { collider = player.GetComponent<Collider>(), distance = 10f, point = player.transform.position };
            float hp = player.destructible.hp;
            gun.MakeShotToTarget(player.transform.position, 1f);
            typeof(AmmoWeapon).GetMethod("DamageAffected", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gun, new object[] { new[] { hit } });
            return hp - player.destructible.hp;
        }

        // The LAW, which the player's weapon controller adds to every loadout, fires a rocket of the
        // player's law_rocket stock (one, given as the rocket tutorial gives it) from its scope: the
        // HUD's rocket button, then fire. No rocket flies here: the rocket that left the launcher
        // strikes a metre short of Mission_003's guard (500 health), drone (100) and barrel (100),
        // and its blast (the law_rocket row: damage 100, radius 5) takes 100 x its human multiplier
        // (1) from the guard, 100 x its turrets multiplier from the drone and 100 x its explosives
        // multiplier from the barrel; the stock is spent, and nothing is thrown.
        [Fact]
        public void TheLawsRocketHurtsAnAIUnitAMachineAndAnExplosiveByItsMultipliers()
        {
            PlayJobsTests.StartedPastTheTutorial();
            Env.play.rules.gameState.Inventory.AddCountableItem(CountableItemType.law_rocket, 1);
            BaseAIUnit guard = null;
            Zenmetor.ContractKiller3.Drone.Drone drone = null;
            ExplosiveActor barrel = null;
            string log = FoughtInMission_003((g, d, b) =>
            {
                guard = g; drone = d; barrel = b;
                Frames.RunUntil(() => false, 30);
                var rocket = FiredALawRocket();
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

        // The LAW's scope, opened by the HUD's rocket button in third person at the crouching cover
        // where Mission_003 puts the player, stands him up to fire and lets him back into cover:
        // holding two rockets, the rocket button after a shot takes him back to third person; holding
        // the last one, the scope goes back by itself a second after its rocket lands (placed where
        // it lands, its collision sent), and nothing is thrown.
        [Fact]
        public void TheLawsScopeIsLeftAfterItsRocketLands()
        {
            PlayJobsTests.StartedPastTheTutorial();
            Env.play.rules.gameState.Inventory.AddCountableItem(CountableItemType.law_rocket, 2);
            var seen = new List<string>();
            string log = FoughtInMission_003((guard, drone, barrel) =>
            {
                var player = GameplayController.PlayerController;
                System.Func<string> state = () => player.GetComponent<PlayerStateMachine>().State.GetType().Name + (player.Protagonist.IsCovering ? " in cover" : "");
                Frames.RunUntil(() => false, 30);
                foreach (bool last in new[] { false, true })
                {
                    var rocket = FiredALawRocket();
                    seen.Add(state()); // the rocket fired, before it lands
                    rocket.transform.position = guard.transform.position + Vector3.back; // where it lands
                    rocket.gameObject.SendMessage("OnCollisionEnter", new Collision());
                    if (!last) GameMessenger.Get<MessageInput>().Send(MessageInput.Type.UseLawRocket, true);
                    Frames.RunUntil(() => player.GetComponent<PlayerStateMachine>().State is PlayerStateThirdPerson, 60);
                    seen.Add(state());
                }
            });
            Assert.Equal(new[] { "PlayerStateInLawRocketScope", "PlayerStateThirdPerson in cover", "PlayerStateInLawRocketScope", "PlayerStateThirdPerson in cover" }, seen);
            Assert.Equal(0, Env.play.rules.GetAmount(CountableItemType.law_rocket));
            Assert.False(log.Contains("Exception"), log);
        }

        // A rocket fired from the LAW's scope, opened by the HUD's rocket button, by a tap on fire: the
        // rocket that left the launcher, a third of a second later (no rocket flies here).
        static LawRocketObject FiredALawRocket()
        {
            var weapons = GameplayController.PlayerController.WeaponController;
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.UseLawRocket, true); // the HUD's rocket button
            Frames.RunUntil(() => weapons.CurrentWeapon.type == WeaponType.LawRocketLauncher);
            long ammo = weapons.GetCurrentWeaponAmmo();
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, true);
            Frames.RunUntil(() => weapons.GetCurrentWeaponAmmo() < ammo);
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
            Frames.RunUntil(() => false, 10);
            var camera = GameplayController.PlayerController.PlayerCameraController.Camera.transform.position;
            return Object.FindObjectsOfType<LawRocketObject>().OrderBy(r => Vector3.Distance(r.transform.position, camera)).First();
        }

        // Mission_003, started as the campaign's fight button starts it, by a player who has had the
        // rocketeer's lesson: the room's script brings a robot guard (an AI unit; no robot shield
        // outside an invasion) and a rocket drone (a machine, which it alerts a second later), and
        // the room's scene holds a barrel (an explosive) beside the units' nodes; the fight with
        // them is logged.
        internal static string FoughtInMission_003(System.Action<BaseAIUnit, Zenmetor.ContractKiller3.Drone.Drone, ExplosiveActor> fight)
        {
            PlayerPrefs.SetInt(typeof(ContextualTutorialStep_Rocketeer).FullName, 1);
            MissionEndTests.HUDHoldsItsTutorialLayer = true; // its contextual tutorials' buttons
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_003"));
            return Menus.MenuScreensTests.Logged(() =>
            {
                PrototypeGame.Start();
                ExplosiveActor barrel = null;
                MissionEndTests.Loaded(room =>
                {
                    EnemyRocketTests.SpawnsOnActivation(room, "robot", out _);
                    EnemyRocketTests.RocketDroneScripted(room);
                    barrel = new GameObject("barrel", typeof(ExplosiveDestructible), typeof(ExplosiveActor)).GetComponent<ExplosiveActor>();
                    barrel.transform.parent = room.transform;
                    barrel.transform.position = new Vector3(1, 3, 15);
                });
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                BaseAIUnit guard = null;
                Zenmetor.ContractKiller3.Drone.Drone drone = null;
                Frames.RunUntil(() => (guard = Object.FindObjectOfType<BaseAIUnit>()) != null && (drone = Object.FindObjectOfType<Zenmetor.ContractKiller3.Drone.Drone>()) != null && drone.WasAlerted, 60);
                fight(guard, drone, barrel);
            });
        }

        // A shot's hit on a body, handed on as the shot's raycast hands it on (raycasts hit nothing
        // here): the weapon's own damage call, with the distance and the hit point.
        internal static void Shot(Weapon weapon, Hitable body, float distance, Vector3 point)
        {
            typeof(Weapon).GetMethod("Damage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(weapon, new object[] { body, distance, point });
        }
    }
}
