using System.Linq;
using Tests.Gameplay;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.SupportDrone;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Play
{
    // A duel fought against the opponent's boss, which the room's script brings.
    public class DuelBossTests : System.IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        // A duel found and attacked from the PvP tab: as the player comes into the room, its script
        // spawns the duel's boss, of the opponent's two minds (sniper_boss_pvp, assault_boss_pvp), each
        // with its gun (a shot every 0.5 s by its template's fire_rate 120, clip 10, damage 10), and
        // with the opponent's support drone (Support_drone_1 at level 2, 150 hp) and its drone gun
        // (SD_MG_Common_1) beside it. Seconds pass; the equipped weapon's shots kill the boss (its
        // health the offline opponent's player_health, 0), the bullet camera and the duel's win
        // sequence play to their end, the win pays its victory points, with nothing thrown.
        [Fact]
        public void TheDuelIsWonAgainstTheBossItsRoomSpawns()
        {
            PlayJobsTests.StartedPastTheTutorial();
            MissionEndTests.HUDHoldsItsTutorialLayer = true; // the HUD that the medkit tutorial shows on
            BaseAIUnit boss = null;
            System.Collections.Generic.List<FinalSequence.CompleteStatus> win = null;
            string log = Logged(() =>
            {
                PlayJobsTests.Attack(PlayJobsTests.FindOpponent(MenuScene(), true));
                MissionEndTests.Loaded(room => EnemyRocketTests.SpawnsOnActivation(room, "sniper_boss_pvp", out _));
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                Frames.RunUntil(() => false, 60);
                boss = Object.FindObjectOfType<BaseAIUnit>();
                Assert.Equal("sniper_boss_pvp", (string)boss.GetConfigRef().id);
                Assert.True(boss.isSchizophreniaAvailable);
                var guns = Resources.FindObjectsOfTypeAll<AIWeapon>().Where(gun => gun.owner == boss);
                Assert.Equal(new[] { "0.5 10 10", "0.5 10 10" }, guns.Select(gun => gun.shotInterval + " " + gun.CurrentDamage + " " + gun.ammoCapacity));
                var drone = Object.FindObjectOfType<SupportDrone>();
                Assert.Same(boss, drone.owner);
                Assert.Equal(150f, drone.destructible.hp);
                Assert.NotNull(drone.GetComponentInChildren<SupportDroneWeapon_Minigun_Enemy>());
                MissionEndTests.ShotDead(boss);
                win = MissionEndTests.Plays(typeof(BulletCamera), typeof(PVPWinInRoomSequence));
                MissionEndTests.Ended<ResultPVPDialog>();
            });
            Assert.False(log.Contains("Exception"), log);
            Assert.Equal(new[] { FinalSequence.CompleteStatus.Complete, FinalSequence.CompleteStatus.Complete }, win);
            Assert.True(boss.destructible.isDestructed);
            Assert.Equal(10, Env.play.rules.gameState.pvpWinPoints);
        }
    }
}
