/*
 * A suicide drone's blast. Init copies both blast radii and builds two damage descriptions from
 * the drone reference. Explode measures the straight-line distance to one target. Inside the full
 * radius that target takes full damage, and inside the reduced radius it takes reduced damage. In
 * both cases the owning unit is then killed with the full damage description.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DroneWeapon_Kamikaze : IDroneWeapon
    {
        // Поля :

        /* fields_start */

        private Destructible.Destructible _targetDestructible;
        /// <summary>
        /// These defaults of 2 and 4 are always overwritten by Init. The full radius is expected to
        /// be smaller than the reduced one.
        /// </summary>
        private float _fullDamageRadius = 2.0f;
        private float _reducedDamageRadius = 4.0f;
        private DamageDescription _reducedDamage;

        /* fields_end */

        //--------------------------------------------------------------
        // Методы :

        /* methods_start */

        public override void Init(DroneRef sentryGunRef)
        {
            playHitEffectProbability = 0.0f;
            _fullDamageRadius = sentryGunRef.full_dmg_radius;
            _reducedDamageRadius = sentryGunRef.reduced_dmg_radius;
            _damage = new DamageDescription(sentryGunRef.damage_value, 1, 0, 1, sentryGunRef.damage_through_cover, sentryGunRef.is_stun);
            _reducedDamage = new DamageDescription(sentryGunRef.damage_reduced, 1, 0, 1, sentryGunRef.damage_reduced);
            _ammoProvider = new AmmoDurableProvider(int.MaxValue, true);
        }

        /* methods_end */

        public void Explode(Unit target, float damageMultiplier = 1f)
        {
            float distance;
            distance = (target.transform.position - base.gameObject.transform.position).magnitude;
            // Comparisons are strict. With radii of 2 and 4, a target 1.5 away takes full damage
            // and one 3 away takes reduced damage. At 4 or beyond it takes nothing, and
            // damageMultiplier is not applied.
            if (_fullDamageRadius > distance)
            {
                target.destructible.ReceiveDamage(this, _damage);
            }
            else if (_reducedDamageRadius > distance)
            {
                target.destructible.ReceiveDamage(this, _reducedDamage);
            }
            
            (owner as Unit).destructible.Die(this, _damage);
        }
    }
}
