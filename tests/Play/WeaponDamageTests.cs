using System.Collections.Generic;
using System.Reflection;
using Tests.Gameplay;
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

        // A shot's hit on a body, handed on as the shot's raycast hands it on (raycasts hit nothing
        // here): the weapon's own damage call, with the distance and the hit point.
        internal static void Shot(Weapon weapon, Hitable body, float distance, Vector3 point)
        {
            typeof(Weapon).GetMethod("Damage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(weapon, new object[] { body, distance, point });
        }
    }
}
