/*
 * Applies damage rules for AI units. Stun hits do no actual damage. A hit on the head hitable from
 * a player weapon has its damage scaled by that weapon's headshot multiplier before the base class
 * handles it.
 */
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{

    public class AIDestructible : Zenmetor.Destructible.Destructible
    {
        public Hitable HeadHitable;

        protected override float GetActualDamage(DamageDescription damage)
        {
            return damage.stun ? 0f : damage.human_damage;
        }

        override public DamageResult ReceiveDamage(IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            var headshotMul = 1f;

            if (HeadHitable != null && HeadHitable == hitable)
            {
                var pw = weapon as PlayerWeapon;
                if(pw != null)
                {
	                var playerWeapon = weapon as PlayerWeapon;
	                headshotMul = playerWeapon.headshot_damage_multiplier;
                }
            }

            // The multiplier stays 1 for body hits and non-player weapons, so that damage is
            // unchanged.
            damage.damage *= headshotMul;

            return base.ReceiveDamage(weapon, damage, hitable);
        }
    }
}
