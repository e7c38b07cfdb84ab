/*
 * A drone minigun whose shots always land on the player's destructible instead of tracing a hit.
 * MakeShotToTarget turns a target point into a unit direction and hands it to MakeShot. MakeShot
 * jitters the direction, runs the base shot and announces the shooter. It then calls DealDamage
 * when the multiplier is above zero. DealDamage looks up the protagonist's destructible once and
 * caches it. It builds a projectile damage description from the configured damage and applies it.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Drone
{
    public class DroneWeapon_Minigun : IDroneWeapon
    {
        // Поля :

        /* fields_start */

        private Destructible.Destructible _playerDestructible;
        /// <summary>
        /// The owner cast to Unit, cached on the first shot so each later shot skips the cast.
        /// </summary>
        private Unit _owner;

        /* fields_end */

        //--------------------------------------------------------------
        // Методы :

        /* methods_start */

        public override void Init(DroneRef droneRef)
        {
            shotInterval = Utils.GetShotInterval(droneRef.fire_rate);
            reloadTime = 0.0f;
            dispersion = 0.0f;
            silenced = false;
            // Hit-effect chance follows the current quality preset rather than the drone
            // reference.
            playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;
            _damage = new DamageDescription(droneRef.damage_value, 1, 0, 1, droneRef.damage_through_cover, droneRef.is_stun);
            // An int.MaxValue supply means the minigun practically never runs dry.
            _ammoProvider = new AmmoDurableProvider(int.MaxValue, false);
        }

        public override void MakeShot(Vector3 dir, float damageMultiplier)
        {
            // Adds a random offset of length up to 0.03 to the direction. For the unit direction
            // that MakeShotToTarget passes, this is about a 1.7 degree cone.
            Vector3 randomizedDirection = dir + 0.03f * Random.insideUnitSphere;

            base.MakeShot(randomizedDirection, damageMultiplier);
            if (_owner == null)
            {
                _owner = owner as Unit;
            }
            // Sent on every shot, whether or not damage follows.
            GameMessenger.Get<MessageEnemyShootToPlayer>().Send(_owner);

            // The multiplier only decides whether damage is dealt; its size does not scale the
            // damage. A value of 0 skips the hit, and both 0.5 and 1 deal the full configured
            // amount.
            if (damageMultiplier > float.Epsilon)
            {
                DealDamage(false);
            }
        }
        public override void MakeShotToTarget(Vector3 target, float damageMultiplier = 1f)
        {
            Vector3 dir = target - firingPosition;
            MakeShot(dir.normalized, damageMultiplier);
        }

        private void DealDamage(bool stationaryDamage)
        {
            if (_playerDestructible == null)
            {
                _playerDestructible = GameplayController.PlayerController.Protagonist.destructible;
            }

            // The stationary variant uses a flat 50. Otherwise the damage comes from the
            // DamageDescription built in Init, and every other field is copied from it unchanged.
            float damage = stationaryDamage ? 50f : _damage.damage;

            ProjectileDamageDescription projectileDamageDesc = new ProjectileDamageDescription
                                                               (damage,
                                                                _damage.human_multiplier,
                                                                _damage.turrets_multiplier,
                                                                _damage.explosives_multiplier,
                                                                _damage.cover_damage,
                                                                _damage.stun,
                                                                _damage.critical,
                                                                transform.forward,
                                                                _playerDestructible.transform.position);

            _playerDestructible.ReceiveDamage(this, projectileDamageDesc);
        }

        /* methods_end */

    }
}
