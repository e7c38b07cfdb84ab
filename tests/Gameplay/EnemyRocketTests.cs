using System.Collections.Generic;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Drone;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Gameplay
{
    // An enemy's rocket launcher in a level.
    public class EnemyRocketTests : System.IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        // The room's scripts as its scene holds them: on the room's activation its start action
        // spawns a rocket drone on the room's drone node, and a second after the player has come in
        // a sequence alerts the drone on that node.
        internal static void RocketDroneScripted(Room room)
        {
            var scripts = SpawnsOnActivation(room, "drone_rocket", out EnemySpawnNode node);
            ASecondIn<SS.Action_AlertDrone>(scripts).Node = node;
        }

        // A sequence of the room's scripts that performs its action (of the kind given, set by the
        // caller) a second after the player has come in.
        internal static T ASecondIn<T>(SS.Environment scripts) where T : SS.Action
        {
            var alert = new GameObject("alert").AddComponent<SS.Sequence>();
            alert.transform.parent = scripts.transform;
            var later = new GameObject("later").AddComponent<SS.Condition_TimeElapsedInRoom>();
            later.Seconds = 1;
            later.transform.parent = alert.transform;
            var wake = new GameObject("wake").AddComponent<T>();
            wake.transform.parent = alert.transform;
            return wake;
        }

        // The room's scripts, whose start action spawns one unit of the class on the room's node for
        // that class, as the room's activation performs it.
        internal static SS.Environment SpawnsOnActivation(Room room, string enemyClass, out EnemySpawnNode node)
        {
            node = new GameObject(enemyClass + "_node").AddComponent<EnemySpawnNode>();
            node.EnemyClassesList = enemyClass;
            node.transform.parent = room.transform;
            node.transform.position = new Vector3(0, 3, 15);
            var scripts = new GameObject("scripts").AddComponent<SS.Environment>();
            scripts.transform.parent = room.transform;
            var spawn = new GameObject("spawn").AddComponent<SS.Action_SpawnEnemiesByTypeOnNodes>();
            spawn.SpawnRecords.Add(new SS.Action_SpawnEnemiesByType.EnemySpawnRecord { EnemyClass = enemyClass, Count = 1 });
            spawn.SpawnNodes.Add(node);
            spawn.transform.parent = scripts.transform;
            return scripts;
        }

        // Mission_003 started as the campaign's fight button starts it, by a player who has had the
        // rocketeer's lesson (its contextual tutorial, which freezes the fight at the first aim until
        // the player changes cover): as the player comes into the room, its script brings its rocket
        // drone and alerts it; over the next seconds the drone aims at the player and fires its
        // rocket, again and again, with nothing thrown.
        [Fact]
        public void AnEnemyRocketDroneFiresAtThePlayer()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            PlayerPrefs.SetInt(typeof(ContextualTutorialStep_Rocketeer).FullName, 1);
            MissionEndTests.HUDHoldsItsTutorialLayer = true;
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<Zenmetor.ContractKiller3.Model.MissionRef>("Mission_003"));
            var rockets = new HashSet<LawRocketObject>();
            string log = Logged(() =>
            {
                PrototypeGame.Start();
                MissionEndTests.Loaded(RocketDroneScripted);
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                Frames.RunUntil(() => { rockets.UnionWith(Object.FindObjectsOfType<LawRocketObject>()); return rockets.Count >= 2; }, 300);
            });
            var drone = Object.FindObjectOfType<Drone>();
            Assert.True(drone != null && drone.WasAlerted, log);
            Assert.IsType<DroneWeapon_RPG>(drone.Weapon);
            Assert.True(rockets.Count >= 2, rockets.Count + " rocket(s)\n" + log);
            Assert.DoesNotContain("Exception", log);
        }
    }
}
