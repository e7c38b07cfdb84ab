using System;
using System.Collections.Generic;
using System.IO;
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
        internal static void Loaded(Action<Room> roomHolds = null)
        {
            ScenesHold(rooms: true, roomHolds);
            Frames.RunUntil(() => GameplayController.isGameplayActive, 600);
            Assert.True(GameplayController.isGameplayActive);
            Assert.Equal(new[] { "LevelLoader", "navmesh_01", "room_01", "HUD" }, scenes.GetRange(scenes.Count - 4, 4));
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

        // A player past the tutorial starts the first mission and fights it: seconds pass, then the
        // equipped weapon's shots kill a minion, whose death does not end the mission, and the boss,
        // whose death wins it; each hit takes the weapon's damage off (times its template's
        // multiplier, 1, for a machine). The bullet camera follows the closing shot, the boss dies
        // as it arrives, the win's sequence plays to its end, the win's reward is paid and the
        // mission is completed, with nothing thrown (a duel is won the same way, tests/Play).
        [Fact]
        public void TheEquippedWeaponsShotsKillTheEnemiesAndWinTheMission()
        {
            Zenmetor.ContractKiller3.Drone.Drone boss = null;
            List<FinalSequence.CompleteStatus> win = null;
            Play.PlayJobsTests.StartedPastTheTutorial();
            HUDHoldsItsTutorialLayer = true; // the medkit's contextual tutorial reads it as the mission starts
            string log = Menus.MenuScreensTests.Logged(() =>
            {
                PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_001"));
                PrototypeGame.Start();
                Loaded();
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                Frames.RunUntil(() => false, 60);
                var minion = ObjectiveSuccessTests.Enemy("drone_minion");
                var weapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
                Play.WeaponDamageTests.Shot(weapon, minion.destructible, 10f, minion.transform.position);
                Assert.Equal(100f - weapon.singleBulletDamage, minion.destructible.hp);
                ShotDead(minion);
                Assert.False(minion.destructible.enabled);
                Frames.RunUntil(() => false, 30);
                Assert.True(GameplayController.isGameplayActive);
                boss = ObjectiveSuccessTests.Enemy("drone_boss");
                ShotDead(boss);
                win = Plays(typeof(BulletCamera), typeof(EndSequence));
                Assert.True(boss.destructible.enabled);
                Ended<ResultPVEDialog>();
            });
            Assert.DoesNotContain("Exception", log);
            TappedPast<ResultPVEDialog>();
            Assert.Equal(new[] { FinalSequence.CompleteStatus.Complete, FinalSequence.CompleteStatus.Complete }, win);
            Assert.False(boss.destructible.enabled);
            Assert.Equal(1000 + 100, Amount("sc"));
            Assert.True(Env.play.rules.IsMissionCompleted("Mission_001"));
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
