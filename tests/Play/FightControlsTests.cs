using System.Collections.Generic;
using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Play
{
    // The fight's controls as the HUD's buttons send them (its scene is not written): the fire
    // button held or tapped shoots at the weapon's rate, the zoom button and the ammo after a reload.
    public class FightControlsTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        static PlayerState State() { return GameplayController.PlayerController.GetComponent<PlayerStateMachine>().State; }

        // The times of the shots that the player's own shooting made (the clip going down) while the
        // frames ran; each shot's hit on the body is handed to the weapon's damage call, as raycasts
        // hit nothing here. The fire button is held, or tapped every tapFrames frames.
        static List<float> Shots(PlayerWeapon weapon, Zenmetor.Destructible.Hitable body, int frames, int tapFrames = 0)
        {
            var times = new List<float>();
            long ammo = weapon.ammo;
            if (tapFrames == 0) GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, true);
            for (int frame = 0; frame < frames && !body.destructible.isDestructed; frame++)
            {
                if (tapFrames > 0 && frame % tapFrames == 0) GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, true);
                if (tapFrames > 0 && frame % tapFrames == 1) GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
                Frames.RunUntil(() => false, 1);
                if (weapon.ammo < ammo)
                {
                    times.Add(Time.time);
                    WeaponDamageTests.Shot(weapon, body, 10f, body.transform.position);
                }
                ammo = weapon.ammo;
            }
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
            return times;
        }

        // The evolved rifle (template_rifle: 300 rounds a minute, a shot every 0.2 s, taken at the
        // next 1/30 s frame) held on the invasion's robot guard (500 hp, shield 40) breaks its shield
        // and kills it within one clip, in a few seconds of its fight; the aiming's recoil after each
        // shot throws nothing.
        [Fact]
        public void TheHeldFireButtonShootsTheRiflesRateAndKillsTheInvasionsGuard()
        {
            List<float> shots = null;
            BaseAIUnit unit = null;
            string log = Menus.WeaponUpgradesTests.FoughtTheInvasionsGuard((player, guard) =>
            {
                unit = guard;
                shots = Shots(player.WeaponController.CurrentWeapon, guard.destructible, 300);
                Assert.True(GameplayController.isGameplayActive || guard.destructible.isDestructed);
            });
            Assert.True(unit.destructible.isDestructed);
            Assert.InRange(shots.Count, 20, 30);
            foreach (var (before, after) in shots.Zip(shots.Skip(1)))
                Assert.InRange(after - before, 0.2f, 0.2f + 1f / 30f + 0.001f);
            Assert.False(log.Contains("Exception"), log);
        }
    }
}
