using System;
using System.Collections.Generic;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Gameplay
{
    public class PlayerWeaponTests : IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        // A weapon made as the player's weapon controller makes it, in the player's hands, spreads
        // by its hip set (dispersion 2, at most 6); zoomed, once the zoom view is reached, by its
        // zoom set (0.5, at most 1), and by the hip set again as the view leaves zoom. A correction
        // stays within the set in use.
        [Fact]
        public void TheHeldWeaponSpreadsByItsHipOrZoomSet()
        {
            Started.Program();
            var player = ObjectiveSuccessTests.PlayerOn(ObjectiveSuccessTests.GameplayOn("Mission_001"));
            var descriptor = new PlayerWeaponDescriptor(Env.play.reference.Get<PlayerWeaponRef>("weapon_sniper"), new List<WeaponUpgradeRef>());
            var rifle = WeaponConfigurator.CreatePlayerWeaponInstance(descriptor, player);
            player.weaponBehaviour.weapon = rifle;
            Assert.Equal(2f, rifle.dispersion);

            GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.FirstPersonZooming);
            Assert.Equal(2f, rifle.dispersion);
            GameMessenger.Get<MessageViewChangeFinished>().Send(ViewType.FirstPersonZooming);
            Assert.Equal(0.5f, rifle.dispersion);
            rifle.CorrectDispersion(3f);
            Assert.Equal(1f, rifle.dispersion);

            GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.ThirdPerson);
            Assert.Equal(2f, rifle.dispersion);
            rifle.CorrectDispersion(-1f);
            Assert.Equal(2f, rifle.dispersion);
            rifle.CorrectDispersion(5f);
            Assert.Equal(6f, rifle.dispersion);
        }
    }
}
