/*
 * Damages an explosive only by a hit's explosives_damage value, and stun hits do no damage at all.
 */
using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class ExplosiveDestructible : Zenmetor.Destructible.Destructible
    {
        protected override float GetActualDamage(DamageDescription damage)
        {
            return damage.stun ? 0 : damage.explosives_damage;
        }
    }
}
