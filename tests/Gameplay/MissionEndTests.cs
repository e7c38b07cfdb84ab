using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Tests.Gameplay
{
    // A mission played on the started program: the level load runs from the mission's start, and the
    // mission ends from its own gameplay (its objective's result, the final sequence, the gameplay's
    // finish, the offline server's reward, the result dialog).
    public class MissionEndTests : IDisposable
    {
        static readonly FieldInfo sceneLoader = typeof(Application).GetField("sceneLoader", BindingFlags.NonPublic | BindingFlags.Static);

        static readonly List<string> scenes = new List<string>();

        // Whether the HUD's scene holds the tutorial's layer of the HUD for the test; else it is empty.
        internal static bool HUDHoldsItsTutorialLayer;

        public void Dispose()
        {
            Started.Stop();
        }

        // The menu's scene, which would take the loading screen down, is not written; a loader whose
        // load stopped is let go, and the scenes hold nothing again.
        internal static void ScenesLeft()
        {
            sceneLoader.SetValue(null, null);
            HUDHoldsItsTutorialLayer = false;
            LoadingScreen.HideImmediately();
            foreach (LevelLoader loader in Resources.FindObjectsOfTypeAll<LevelLoader>())
                UnityEngine.Object.DestroyImmediate(loader.gameObject);
        }

        // The engine's scenes are not written: each level the load asks for is noted, and the loader's
        // scene holds its LevelLoader; with rooms, the navigation scene holds the room's pivot and the
        // room's scene the room, whose start node leads to its first cover, and what else the test
        // puts in it.
        internal static void ScenesHold(bool rooms, Action<Room> holds = null)
        {
            scenes.Clear();
            sceneLoader.SetValue(null, (Action<string>)(name =>
            {
                scenes.Add(name);
                if (name == "LevelLoader") new GameObject(name).AddComponent<LevelLoader>();
                if (name == "HUD" && HUDHoldsItsTutorialLayer) HUDSceneHolds();
                if (!rooms) return;
                if (name == "navmesh_01")
                {
                    NavigationPivot.Create("pivot_room_01", "room_01", Vector3.zero);
                    Navigation.CreateObjectAndCollectPivots();
                }
                if (name == "room_01")
                {
                    var room = new GameObject(name).AddComponent<Room>();
                    var start = new GameObject("start").AddComponent<PlayerNode>();
                    var cover = new GameObject("cover").AddComponent<PlayerNode>();
                    cover.Type = PlayerNode.NodeType.Other;
                    start.transform.parent = cover.transform.parent = room.transform;
                    UnitNode.Connect(start, cover);
                    holds?.Invoke(room);
                }
            }));
        }

        // The HUD's scene holds its camera, the mission timer's label and the tutorial's layer of the
        // HUD (its message, arrow and focus, and the medkit, zoom and sticky grenade buttons that the
        // contextual tutorials point at), read from HUDScene.json as the engine reads a prefab.
        static void HUDSceneHolds()
        {
            byte[] json = File.ReadAllBytes(Path.Combine(Application.rootFolder, "tests", "Gameplay", "HUDScene.json"));
            UnityEngine.Object.Instantiate((GameObject)typeof(Resources).GetMethod("ReadScriptableObject", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { json, typeof(GameObject) }));
        }

        static long Amount(string currency) { return Env.play.rules.GetCurrencyRules().GetCurrencyAmount(currency); }

        // The level that the mission's or duel's start asked for loads into its gameplay, which starts.
        // Unless the test puts its own, the room's scripts bring its enemies: a duel's the
        // opponent's boss, a boss mission's its boss, any other a drone minion and the drone boss,
        // alerted a second after the player has come in.
        internal static void Loaded(Action<Room> roomHolds = null)
        {
            ScenesHold(rooms: true, roomHolds ?? EnemiesScripted);
            Frames.RunUntil(() => GameplayController.isGameplayActive, 600);
            Assert.True(GameplayController.isGameplayActive);
            Assert.Equal(new[] { "LevelLoader", "navmesh_01", "room_01", "HUD" }, scenes.GetRange(scenes.Count - 4, 4));
        }

        // The room's scripts bring its enemies; a drone has a node of the room's to fly to.
        internal static void EnemiesScripted(Room room)
        {
            if (PrototypeGame.Mission.IsPVPDuel || PrototypeGame.Mission.Ref.mission_type == MissionType.boss)
            {
                EnemyRocketTests.SpawnsOnActivation(room, PrototypeGame.Mission.IsPVPDuel ? "sniper_boss_pvp" : "boss", out _);
                return;
            }
            EnemyRocketTests.DroneScripted(room, "drone");
            EnemyRocketTests.DroneScripted(room, "drone_boss");
            foreach (float x in new[] { -3f, 3f })
            {
                var node = new GameObject("drone_node").AddComponent<EnemyDroneNode>();
                node.transform.parent = room.transform;
                node.transform.position = new Vector3(x, 2, 3);
            }
        }

        // A player past the tutorial starts the repeatable mission as the campaign's fight button
        // does: the level loads and its gameplay starts.
        static PlayerUnit MissionStarted()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_003"));
            PrototypeGame.Start();
            Loaded();
            return GameplayController.PlayerController.Protagonist;
        }

        // The player's fight: the equipped weapon shoots the unit until it dies, a shot every half
        // second, at least one (a duel's boss is born with the offline opponent's health, 0). Raycasts
        // hit nothing here, so each shot's hit on the unit's body (its destructible, itself a part
        // that a shot hits) is handed to the weapon's own damage call.
        internal static void ShotDead(Unit unit)
        {
            var weapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
            int shots = 0;
            do
            {
                Frames.RunUntil(() => false, 15);
                Play.WeaponDamageTests.Shot(weapon, unit.destructible, 10f, unit.transform.position);
            } while (unit.destructible.hp > 0f && ++shots < 50);
        }

        // A shot (from a weapon its holder owns) hits a unit, in cover or not.
        internal static void Hit(Component unit, float damage, Unit shooter = null)
        {
            var weapon = new GameObject("weapon").AddComponent<Weapon>();
            weapon.owner = shooter;
            unit.GetComponent<Destructible>().ReceiveDamage(weapon, new DamageDescription(damage, 1, 1, 1, damage));
        }

        // The final sequences that the fight's end made for its outcome, of their kinds; the
        // statuses they end with are kept.
        internal static List<FinalSequence.CompleteStatus> Plays(params Type[] kinds)
        {
            var sequences = GameplayController.ObjectiveController.FinalSequences;
            Assert.Equal(kinds, sequences.ConvertAll(sequence => sequence.GetType()));
            var ended = new List<FinalSequence.CompleteStatus>();
            sequences.ForEach(sequence => sequence.onComplete += ended.Add);
            return ended;
        }

        // The result dialog is up once the fight's end has gone through the offline server, and the
        // gameplay is over.
        internal static T Ended<T>() where T : ModalDialogContent
        {
            Frames.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null, 300);
            Assert.False(Env.flags.Has(EnvFlags.GameplayRunning));
            Assert.False(GameplayController.isGameplayActive);
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // The player taps past the result, and the level finishes into the menu's scene.
        static void TappedPast<T>() where T : ModalDialogContent
        {
            Ended<T>();
            Play.PlayJobsTests.TapPastTheResult<T>();
            Assert.Equal("Menu", scenes[scenes.Count - 1]);
            Assert.False(GameplayController.Present);
        }

        // The first mission started by a player past the tutorial, its room holding what the test
        // puts there (else the room's scripts bring its drones): 5 s pass after he comes into the room.
        static PlayerUnit FoughtInMission_001(Action<Room> roomHolds = null)
        {
            HUDHoldsItsTutorialLayer = true; // the medkit's contextual tutorial reads it as the mission starts
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_001"));
            PrototypeGame.Start();
            Loaded(roomHolds);
            GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
            Frames.RunUntil(() => false, 5 * 30);
            return GameplayController.PlayerController.Protagonist;
        }

        // A player past the tutorial starts the first mission and fights it: its room's spawn brings
        // a drone minion and the boss, which, alerted a second after the player has come in, fly to
        // their nodes and fire at him at their row's rate. In cover, where the level puts him, their
        // shots take nothing off while the equipped weapon's shots kill the minion, whose death does
        // not end the mission (it fires no more and its drone node is free again); out of it (the HUD's
        // zoom button's scope) each of the boss's shots takes its row's damage
        // (5) off, until his shots kill the boss, whose death wins it; each hit takes the weapon's damage off (times its template's
        // multiplier, 1, for a machine). The bullet camera follows the closing shot, the boss dies
        // as it arrives, the win's sequence plays to its end, taking nothing from the player, the win's reward is paid and the
        // mission is completed, with nothing thrown (a duel is won the same way, tests/Play).
        [Fact]
        public void TheEquippedWeaponsShotsKillTheEnemiesAndWinTheMission()
        {
            Zenmetor.ContractKiller3.Drone.Drone boss = null;
            List<FinalSequence.CompleteStatus> win = null;
            Play.PlayJobsTests.StartedPastTheTutorial();
            string log = Menus.MenuScreensTests.Logged(() =>
            {
                PlayerUnit player = FoughtInMission_001();
                var drones = UnityEngine.Object.FindObjectsOfType<Zenmetor.ContractKiller3.Drone.Drone>();
                Assert.Equal(new[] { "drone_boss", "drone_minion" }, drones.Select(drone => (string)drone.droneRef.id).OrderBy(id => id));
                Assert.All(drones, drone => Assert.True(drone.WasAlerted && int.MaxValue - drone.Weapon.ammo >= 2));
                Assert.True(player.IsCovering);
                Assert.Equal(player.destructible.maxHP, player.destructible.hp);
                var minion = ObjectiveSuccessTests.Enemy("drone_minion");
                var weapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
                Play.WeaponDamageTests.Shot(weapon, minion.destructible, 10f, minion.transform.position);
                Assert.Equal(100f - weapon.singleBulletDamage, minion.destructible.hp);
                ShotDead(minion);
                Assert.False(minion.destructible.enabled);
                long minionsRounds = minion.Weapon.ammo;
                Frames.RunUntil(() => false, 30);
                Assert.True(GameplayController.isGameplayActive);
                Assert.Equal(player.destructible.maxHP, player.destructible.hp);
                boss = ObjectiveSuccessTests.Enemy("drone_boss");
                GameMessenger.Get<MessageInput>().Send(MessageInput.Type.ZoomingSwitch); // the HUD's zoom button
                Frames.RunUntil(() => !player.IsCovering, 30);
                long bossRounds = boss.Weapon.ammo;
                float hp = player.destructible.hp;
                Frames.RunUntil(() => false, 60);
                Assert.False(player.IsCovering);
                Assert.Equal(minionsRounds, minion.Weapon.ammo);
                Assert.InRange(bossRounds - boss.Weapon.ammo, 2, 6);
                Assert.Equal(5f * (bossRounds - boss.Weapon.ammo), hp - player.destructible.hp);
                Assert.Single(UnityEngine.Object.FindObjectsOfType<EnemyDroneNode>(), node => node.IsOccupied);
                ShotDead(boss);
                hp = player.destructible.hp;
                win = Plays(typeof(BulletCamera), typeof(EndSequence));
                Assert.True(boss.destructible.enabled);
                Ended<ResultPVEDialog>();
                Assert.Equal(hp, player.destructible.hp);
            });
            Assert.DoesNotContain("Exception", log);
            TappedPast<ResultPVEDialog>();
            Assert.Equal(new[] { FinalSequence.CompleteStatus.Complete, FinalSequence.CompleteStatus.Complete }, win);
            Assert.False(boss.destructible.enabled);
            Assert.Equal(1000 + 100, Amount("sc"));
            Assert.True(Env.play.rules.IsMissionCompleted("Mission_001"));
        }

        // The boss shot dead first, by a player out of cover, wins the mission: the minion that
        // still stands only idles from the win's start, and the win's final sequences take nothing
        // from the player.
        [Fact]
        public void TheWinsFinalSequencesTakeNothingFromThePlayer()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            PlayerUnit player = null;
            float hp = 0f;
            string log = Menus.MenuScreensTests.Logged(() =>
            {
                player = FoughtInMission_001();
                GameMessenger.Get<MessageInput>().Send(MessageInput.Type.ZoomingSwitch); // the HUD's zoom button
                ShotDead(ObjectiveSuccessTests.Enemy("drone_boss"));
                hp = player.destructible.hp;
                Ended<ResultPVEDialog>();
            });
            Assert.False(player.IsCovering);
            Assert.InRange(hp, 1f, player.destructible.maxHP - 5f);
            Assert.Equal(hp, player.destructible.hp);
            Assert.DoesNotContain("Exception", log);
        }

        // With one drone node in the room, the minion takes it as they wake; the boss, woken with every
        // drone node taken, waits and tries again on each later frame, nothing thrown, and takes the
        // node once the minion is shot dead.
        [Fact]
        public void ADroneWokenWithEveryDroneNodeTakenTakesOneOnceItIsFree()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            Zenmetor.ContractKiller3.Drone.Drone minion = null, boss = null;
            string log = Menus.MenuScreensTests.Logged(() =>
            {
                FoughtInMission_001(room => { EnemiesScripted(room); UnityEngine.Object.DestroyImmediate(room.GetComponentInChildren<EnemyDroneNode>().gameObject); });
                minion = ObjectiveSuccessTests.Enemy("drone_minion");
                boss = ObjectiveSuccessTests.Enemy("drone_boss");
                Assert.True(boss.WasAlerted && minion.CurrentNode is EnemyDroneNode && !(boss.CurrentNode is EnemyDroneNode));
                ShotDead(minion);
                Frames.RunUntil(() => boss.CurrentNode is EnemyDroneNode, 3 * 30);
            });
            Assert.True(boss.CurrentNode is EnemyDroneNode, log);
            Assert.DoesNotContain("Exception", log);
        }

        // The player is shot: a wound does not end the mission, death loses it, its fail sequence
        // plays to its end, and the loss's reward is paid.
        [Fact]
        public void ThePlayersDeathLosesTheMission()
        {
            var player = MissionStarted();
            var enemy = ObjectiveSuccessTests.Enemy("drone_minion");
            Hit(player, 1f, enemy);
            Frames.RunUntil(() => false, 30);
            Assert.True(GameplayController.isGameplayActive);
            Hit(player, 100000f, enemy);
            var fail = Plays(typeof(PlayerFailSequence));
            TappedPast<ResultPVEDialog>();
            Assert.Equal(new[] { FinalSequence.CompleteStatus.Complete }, fail);
            Assert.Equal(1000 + 10, Amount("sc"));
            Assert.False(Env.play.rules.IsMissionCompleted("Mission_003"));
        }

        // On a new game the main tutorial starts its first mission from the program's start. The
        // level load asks for the loader's, the navigation's and the room's scenes, and stops where it
        // links the mission's rooms: with the room scenes empty, no room is there, and no gameplay starts.
        [Fact]
        public void TheTutorialsFirstMissionLoadsUntilItLinksItsRooms()
        {
            Started.Program();
            ScenesHold(rooms: false);
            Frames.RunUntil(() => scenes.Contains("room_01"), 300);
            Frames.RunUntil(() => false, 30);
            Assert.Equal("Mission_001", PrototypeGame.Mission.Ref.id);
            Assert.Equal(new[] { "LevelLoader", "navmesh_01", "room_01" }, scenes);
            Assert.Empty(Level.Instance.Rooms);
            Assert.False(GameplayController.Present);
        }
    }
}
