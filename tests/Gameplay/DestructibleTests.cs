/*
 * Drives Destructible through its damage layers and its two death paths. The Owner component on
 * the same object receives ReadyToDestruct and records each death, so a test can tell how often
 * the owner was told. Hit builds a hit in which only the damage and the robot shield part vary.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Tests.Gameplay
{
    public class DestructibleTests
    {
        class Owner : MonoBehaviour, IDestructible
        {
            public readonly List<DamageDescription> deaths = new List<DamageDescription>();
            public void ReadyToDestruct(IWeapon weapon, DamageDescription damage, Hitable hitable) { deaths.Add(damage); }
        }

        static DamageDescription Hit(float damage, DamageDescription.RobotShieldDesc shield = null)
        {
            return new DamageDescription(damage, 1, 1, 1, false, false, shield);
        }

        [Fact]
        public void HitsGoThroughTheRobotShieldThenTheShieldPointsThenTheHitPoints()
        {
            var body = new GameObject("robot");
            var owner = body.AddComponent<Owner>();
            var destructible = body.AddComponent<Destructible>();
            destructible.totalHP = 100;
            // Reset after setting totalHP starts hp at 100; the robot shield then starts at 50,
            // which the first hit lowers by its 30 shield damage.
            destructible.Reset();
            destructible.InitRobotShield(50, 10, 5);
            int told = 0;
            destructible.receiveDamageEvent += (d, w, dmg, h) => told++;

            // The robot shield takes the weapon's shield damage; a quarter of the hit bleeds through.
            var shieldHit = new DamageDescription.RobotShieldDesc { damage = 30, bleedThrough = 0.25f };
            // With bleed 0.25, the 40 damage lets 10 through, so hp falls from 100 to 90 while the
            // shield falls from 50 to 20.
            Assert.Equal(DamageResult.Damaged, destructible.ReceiveDamage(null, Hit(40, shieldHit)));
            Assert.Equal(20, destructible.RobotShieldCur);
            Assert.Equal(90, destructible.hp);

            // A plain hit while the robot shield holds is all stopped by it.
            Assert.Equal(DamageResult.Ignored, destructible.ReceiveDamage(null, Hit(40)));
            // The 20 left absorbs the whole 40 and drops to 0; the result is Ignored even though
            // the shield was spent.
            Assert.Equal(0, destructible.RobotShieldCur);
            Assert.Equal(90, destructible.hp);

            // Shield points go first, the rest reaches the hit points.
            destructible.Shield = 15;
            // The 15 shield points take 15 of the 40, and the other 25 bring hp from 90 to 65.
            destructible.ReceiveDamage(null, Hit(40));
            Assert.Equal(0, destructible.Shield);
            Assert.Equal(65, destructible.hp);

            // A hit of 100 exceeds the 65 left, so it destroys the robot, the owner is told once,
            // and any later hit is Ignored; receiveDamageEvent was raised for three of the five
            // hits.
            Assert.Equal(DamageResult.Destructed, destructible.ReceiveDamage(null, Hit(100)));
            Assert.True(destructible.isDestructed);
            Assert.Single(owner.deaths);
            Assert.Equal(DamageResult.Ignored, destructible.ReceiveDamage(null, Hit(10)));
            Assert.Equal(3, told);
        }

        [Fact]
        public void DeferredDeathWaitsForDieApplyAndInvulnerabilityIgnoresHits()
        {
            var body = new GameObject("duelist");
            var owner = body.AddComponent<Owner>();
            var destructible = body.AddComponent<Destructible>();
            destructible.totalHP = 30;
            destructible.Reset();

            destructible.SetupInvulnerability(true, null);
            // While the duelist is invulnerable, even a hit larger than its 30 HP is ignored.
            Assert.Equal(DamageResult.Ignored, destructible.ReceiveDamage(null, Hit(50)));
            destructible.SetupInvulnerability(false, null);

            // With deferred death the killing hit still returns Destructed, but the owner hears of
            // it only when DieApply is called.
            destructible.useDefferedDeath = true;
            Assert.Equal(DamageResult.Destructed, destructible.ReceiveDamage(null, Hit(50)));
            Assert.Empty(owner.deaths);
            destructible.DieApply();
            Assert.Single(owner.deaths);
        }
    }
}
