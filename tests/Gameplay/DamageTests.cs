/*
 * Deals one fixed hit to a fresh body of each destructible kind and asserts the hp left, then does
 * the same through armour.
 */
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Destructible;

namespace Tests.Gameplay
{
    public class DamageTests
    {
        static T Body<T>() where T : Destructible
        {
            var body = new GameObject(typeof(T).Name).AddComponent<T>();
            // Reset is called by hand so each new body starts from its component's own defaults.
            body.Reset();
            return body;
        }

        // One hit: people take its human share, machines the turret share, explosives theirs.
        // Armour takes its reduction off each hit and wears one point a hit; worn out, it stops none.
        [Fact]
        public void EachBodyTakesItsShareOfAHitAndArmourCutsHitsUntilWornOut()
        {
            System.Func<DamageDescription> hit = () => new DamageDescription(40f, 1.5f, 0.5f, 2f, false, false);
            var human = Body<AIDestructible>();
            var machine = Body<MechanicalDestructible>();
            var barrel = Body<ExplosiveDestructible>();
            human.ReceiveDamage(null, hit(), null);
            machine.ReceiveDamage(null, hit(), null);
            barrel.ReceiveDamage(null, hit(), null);
            Assert.Equal(new[] { 40f, 80f, 20f }, new[] { human.hp, machine.hp, barrel.hp });

            // The reference data is loaded before the armour is built, since the armour is made
            // from the id "armor_light".
            Env.Startup();
            Env.play.AssignReference(ReferenceReader.ReadDefaultOfflineAndParse());
            var armoured = Body<ArmoredDestructible>();
            var stored = new ArmorData { Id = "armor_light", SufferedDamage = 99 };   // durability 100, reduction 0.1
            armoured.ApplyArmor(new Armor(stored));
            armoured.ReceiveDamage(null, hit(), null);
            Assert.Equal(64f, armoured.hp, 3);
            // This hit takes the whole 40 (64 to 24) because the first hit wore SufferedDamage
            // from 99 up to the durability of 100.
            armoured.ReceiveDamage(null, hit(), null);
            Assert.Equal(24f, armoured.hp, 3);
            // The wear is read back on the same ArmorData, so the armour writes it into the stored
            // record.
            Assert.Equal(100, stored.SufferedDamage);
        }
    }
}
