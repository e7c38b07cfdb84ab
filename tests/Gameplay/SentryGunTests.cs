using System.Collections.Generic;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SentryGun;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Gameplay
{
    // The sentry guns of a room, brought by its script.
    public class SentryGunTests : System.IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        // A free invasion started (its sentry guns at the level of its base's init_sentry_gun_level):
        // on the room's activation its script spawns a sentry gun of each kind, asleep, which a shot
        // does not hurt; a second after the player has come in it wakes them. Their shots need their
        // model's animator tags and curves, which the engine gives, so each is handed on as their
        // firing states make it: the rocket sentry's rocket leaves from its weapon's fire child. Seconds
        // later the player's weapon shoots both dead, with nothing thrown.
        [Fact]
        public void ASpawnedSentryGunOfEachKindIsWokenAndShotDead()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            Events.EventJobsTests.InvasionStarted();
            MissionEndTests.HUDHoldsItsTutorialLayer = true; // its contextual tutorials' buttons
            var guns = new List<SentryGun>();
            string log = Logged(() =>
            {
                MissionEndTests.Loaded(room =>
                {
                    foreach (string kind in new[] { "sentry_gun", "sentry_gun_rt" })
                    {
                        var scripts = EnemyRocketTests.SpawnsOnActivation(room, kind, out EnemySpawnNode node);
                        EnemyRocketTests.ASecondIn<SS.Action_AlertSentryGun>(scripts).Node = node;
                    }
                });
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                Frames.RunUntil(() => Object.FindObjectsOfType<SentryGun>().Length == 2, 15);
                guns.AddRange(Object.FindObjectsOfType<SentryGun>());
                Assert.Equal(2, guns.Count);
                var weapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
                Play.WeaponDamageTests.Shot(weapon, guns[0].destructible, 10f, guns[0].transform.position);
                Assert.Equal(100f, guns[0].destructible.hp);
                Frames.RunUntil(() => guns.TrueForAll(gun => gun.WasAlerted), 60);
                var rocketeer = guns.Find(gun => gun.Weapon is SentryGunWeapon_RPG);
                var player = GameplayController.PlayerController.Protagonist;
                rocketeer.Weapon.MakeShotToTarget(player.transform.position, 1);
                Assert.Equal(rocketeer.Weapon.transform.Find("fire").position, Object.FindObjectOfType<LawRocketObject>().transform.position);
                float hp = player.destructible.hp;
                guns.Find(gun => gun != rocketeer).Weapon.MakeForwardShot(1);
                Assert.Equal(hp - 2f, player.destructible.hp); // its damage_through_cover, the player in cover
                Frames.RunUntil(() => false, 60);
                guns.ForEach(MissionEndTests.ShotDead);
            });
            Assert.True(guns.TrueForAll(gun => gun.WasAlerted && gun.destructible.hp <= 0f), log);
            Assert.Equal(new[] { "sentry_gun_1", "sentry_gun_rt_1" }, guns.ConvertAll(gun => (string)gun.GetConfigRef().id).ToArray());
            Assert.All(guns, gun => Assert.Equal(PrototypeGame.Mission.GetEnemyLevel(UpgradableType.sentry_gun), gun.Level));
            Assert.DoesNotContain("Exception", log);
        }

        // A room's script that asks for two sentry guns where one node takes them spawns the one
        // that fits, and its alert of a node holding no sentry gun passes, with nothing thrown.
        [Fact]
        public void AScriptAskingMoreSentryGunsThanNodesSpawnsWhatFitsAndAnEmptyNodesAlertPasses()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            Events.EventJobsTests.InvasionStarted();
            MissionEndTests.HUDHoldsItsTutorialLayer = true;
            string log = Logged(() =>
            {
                MissionEndTests.Loaded(room =>
                {
                    var scripts = EnemyRocketTests.SpawnsOnActivation(room, "sentry_gun", out EnemySpawnNode node);
                    scripts.GetComponentInChildren<SS.Action_SpawnEnemiesByTypeOnNodes>().SpawnRecords[0].Count = 2;
                    var empty = new GameObject("empty_node").AddComponent<EnemySpawnNode>();
                    empty.transform.parent = room.transform;
                    EnemyRocketTests.ASecondIn<SS.Action_AlertSentryGun>(scripts).Node = empty;
                });
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                Frames.RunUntil(() => false, 60);
            });
            Assert.Single(Object.FindObjectsOfType<SentryGun>());
            Assert.DoesNotContain("Exception", log);
        }
    }
}
