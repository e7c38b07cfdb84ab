using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;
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
        // hit nothing here. The fire button is held, or tapped (held 5 frames) every tapFrames frames.
        static List<float> Shots(PlayerWeapon weapon, Zenmetor.Destructible.Hitable body, int frames, int tapFrames = 0)
        {
            var times = new List<float>();
            long ammo = weapon.ammo;
            if (tapFrames == 0) GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, true);
            for (int frame = 0; frame < frames && !body.destructible.isDestructed && weapon.ammo > 0; frame++)
            {
                if (tapFrames > 0 && frame % tapFrames == 0) GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, true);
                if (tapFrames > 0 && frame % tapFrames == 5) GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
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
            });
            Assert.True(unit.destructible.isDestructed);
            Assert.InRange(shots.Count, 20, 30);
            foreach (var (before, after) in shots.Zip(shots.Skip(1)))
                Assert.InRange(after - before, 0.2f, 0.2f + 1f / 30f + 0.001f);
            Assert.False(log.Contains("Exception"), log);
        }

        // The starter assault with rifle_reload_1 (bought on its upgrades screen from its landing
        // plate: 0.1 s off template_rifle's 2 s reload) and the starter sniper (template_sniper has a
        // scope, 60 rounds a minute) in Mission_003, with the HUD's zoom button and ammo: the zoom
        // button is hidden for the assault, whose reload button with a full clip does nothing; its
        // clip emptied by the held fire button, the reload takes 1.9 s, and the HUD's ammo shows the
        // full clip once it ends. Swapped to the sniper, the zoom button shows; it takes the player
        // into the scope, where the tapped fire button shoots a round a second at most, until the
        // robot guard dies. Nothing is thrown.
        [Fact]
        public void TheZoomButtonShowsForTheSnipersScopeAndTheHUDShowsTheReloadedClip()
        {
            Menus.WeaponUpgradesTests.BoughtFromItsLandingPlate(WeaponType.Assault, "weapon_assault_starter", "rifle_reload_1");
            var states = new List<string>();
            List<float> sniperShots = null;
            float reload = 0;
            BaseAIUnit unit = null;
            string log = WeaponDamageTests.FoughtInMission_003((guard, drone, barrel) =>
            {
                unit = guard;
                var weapons = GameplayController.PlayerController.WeaponController;
                GameObject zoom = Resources.FindObjectsOfTypeAll<ZoomButtonController>().Single().gameObject;
                UILabel ammo = Resources.FindObjectsOfTypeAll<AmmoIndicator>().Single().Label.label;
                PlayerWeapon weapon = weapons.CurrentWeapon;
                states.Add(weapon.type + " zoom " + zoom.activeSelf + " " + ammo.text);
                Input(MessageInput.Type.Reload);
                Frames.RunUntil(() => false, 10);
                states.Add("reload " + weapon.isReloading + " " + ammo.text + " " + State().GetType().Name);
                Shots(weapon, guard.destructible, 300);
                Frames.RunUntil(() => weapon.isReloading);
                states.Add(ammo.text);
                float start = Time.time;
                Frames.RunUntil(() => !weapon.isReloading);
                reload = Time.time - start;
                states.Add(ammo.text);
                Input(MessageInput.Type.SwitchWeapon);
                Frames.RunUntil(() => weapons.CurrentWeapon.type == WeaponType.Sniper && State() is PlayerStateThirdPerson);
                weapon = weapons.CurrentWeapon;
                states.Add(weapon.type + " zoom " + zoom.activeSelf + " " + ammo.text);
                Input(MessageInput.Type.ZoomingSwitch);
                Frames.RunUntil(() => State() is PlayerStateInScope);
                states.Add(State().GetType().Name);
                sniperShots = Shots(weapon, guard.destructible, 300, 20);
            });
            Assert.Equal(new[] { "Assault zoom False 30/30", "reload False 30/30 PlayerStateThirdPerson", "0/30", "30/30",
                "Sniper zoom True 5/5", "PlayerStateInScope" }, states);
            Assert.InRange(reload, 1.9f, 1.9f + 1f / 30f + 0.001f);
            Assert.True(unit.destructible.isDestructed);
            Assert.InRange(sniperShots.Count, 2, 5);
            foreach (var (before, after) in sniperShots.Zip(sniperShots.Skip(1)))
                Assert.True(after - before >= 1f);
            Assert.False(log.Contains("Exception"), log);
        }

        // The starter sniper's scope in Mission_003, opened by the HUD's zoom button: its reload
        // button with a full clip leaves the player in the scope; after a shot it reloads the clip of 5
        // and takes him back to third person, and the crouch button takes him there too, each time in cover again with the
        // sit-down sound (played through the player's own sounds), where the robot guard's shot
        // (guard_guardian_1: 10 damage, 2 through cover), made as its gun makes it and its hit on his
        // body handed on, takes 2. Nothing is thrown.
        [Fact]
        public void TheScopesReloadGoesBackIntoCover()
        {
            PlayJobsTests.StartedPastTheTutorial();
            var states = new List<string>();
            string log = WeaponDamageTests.FoughtInMission_003((guard, drone, barrel) =>
            {
                var player = GameplayController.PlayerController;
                var sitDown = new PlayedSound();
                var sounds = typeof(PlayerController).GetField("_sounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player);
                var instances = (Dictionary<PlayerSounds.Sound, ISoundEffectInstance>)typeof(PlayerSounds).GetField("_instances", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sounds);
                instances[PlayerSounds.Sound.SitDown] = sitDown;
                var body = player.Protagonist;
                Input(MessageInput.Type.SwitchWeapon);
                Frames.RunUntil(() => player.WeaponController.CurrentWeapon.type == WeaponType.Sniper && State() is PlayerStateThirdPerson);
                foreach (var button in new[] { MessageInput.Type.Reload, MessageInput.Type.Crouch })
                {
                    Input(MessageInput.Type.ZoomingSwitch);
                    Frames.RunUntil(() => State() is PlayerStateInScope);
                    int played = sitDown.plays;
                    Input(button);
                    Frames.RunUntil(() => false, 10);
                    if (button == MessageInput.Type.Reload)
                    {
                        states.Add("full clip " + State().GetType().Name);
                        Input(MessageInput.Type.Fire);
                        Frames.RunUntil(() => State() is PlayerStateInScope && player.WeaponController.CurrentWeapon.ammo == 4);
                        Input(button);
                    }
                    Frames.RunUntil(() => State() is PlayerStateThirdPerson, 150);
                    Frames.RunUntil(() => false, 10);
                    float took = WeaponDamageTests.ShotAtThePlayer(guard.weapon);
                    states.Add(button + " " + State().GetType().Name + " " + player.WeaponController.CurrentWeapon.ammo + "/5 covering " + body.IsCovering + " sat down " + (sitDown.plays - played) + " took " + took);
                }
            });
            Assert.Equal(new[] { "full clip PlayerStateInScope", "Reload PlayerStateThirdPerson 5/5 covering True sat down 1 took 2",
                "Crouch PlayerStateThirdPerson 5/5 covering True sat down 1 took 2" }, states);
            Assert.False(log.Contains("Exception"), log);
        }

        // A sound of the player's that counts its plays.
        class PlayedSound : ISoundEffectInstance
        {
            public int plays;
            public Vector3 position { get; set; }
            public void Play() { plays++; }
            public void Stop() { }
            public void Dispose() { }
        }

        // A HUD button's tap: pressed, then let go.
        static void Input(MessageInput.Type button)
        {
            GameMessenger.Get<MessageInput>().Send(button, true);
            GameMessenger.Get<MessageInput>().Send(button, false);
        }
    }
}
