/*
 * A drone rocket launcher that fires a physical projectile and applies area damage when it lands.
 * Init reads the fire rate, radii and both damage tiers from the drone reference, finds the firing
 * dummy and preloads the projectile prefab. Both shot entry points meet in MakeShotWithVelocity.
 * That method records the protagonist as the target, spawns a projectile at the dummy, throws it
 * and subscribes to its arrival. ProjectileCollided then damages the recorded target by distance
 * tier and reports that the flight has ended.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class DroneWeapon_RPG : IDroneWeapon
    {
        // Константы :

        /* consts_start */

        private const string _projectilePrefab = "Assets/AssetBundles/Throwables/EnemyRPGranade.prefab";
        private const string _explosionSoundId = "exx_1";
        /// <summary>
        /// Name of the child transform that Init searches for as the projectile spawn point.
        /// </summary>
        private const string _firingDummyName = "fire";

        /* consts_end */

        //--------------------------------------------------------------
        // Поля :

        /* fields_start */

        private Destructible.Destructible _targetDestructible;
        private float _fullDamageRadius = 2.0f;
        private float _reducedDamageRadius = 4.0f;
        /// <summary>
        /// Lifetime passed to Throw.
        /// </summary>
        private float _timeToLive = 10;
        /// <summary>
        /// Seconds a targeted shot should take to arrive. The launch speed is derived from it.
        /// </summary>
        private float _flightTime = 1.0f;
        /// <summary>
        /// Fixed launch speed for shots fired along a direction instead of at a point.
        /// </summary>
        private float _projectileVelocity = 20;

        private DamageDescription _reducedDamage;
        
        private ISoundEffect _explosionEffect;
        private ISoundEffectInstance _explosionSoundInstance;
        
        /* fields_end */

        //--------------------------------------------------------------
        // Методы :

        /* methods_start */

        public override void Init(DroneRef sentryGunRef)
        {
            shotInterval = Utils.GetShotInterval(sentryGunRef.fire_rate);
            reloadTime = 0.0f;
            dispersion = 0.0f;
            silenced = false;
            playHitEffectProbability = 1.0f;
            _fullDamageRadius = sentryGunRef.full_dmg_radius;
            _reducedDamageRadius = sentryGunRef.reduced_dmg_radius;
            _damage = new DamageDescription(sentryGunRef.damage_value, 1, 0, 1, sentryGunRef.damage_through_cover, sentryGunRef.is_stun);
            // The reduced tier is built from the reference's reduced damage values, separately
            // from the full tier.
            _reducedDamage = new DamageDescription(sentryGunRef.damage_reduced, 1, 0, 1, sentryGunRef.damage_reduced);
            _ammoProvider = new AmmoDurableProvider(int.MaxValue, true);
            _firingDummy = FindDummyInTransform(transform, _firingDummyName);
            
            // Preloading here keeps the first ThrowableObject.Create from loading the prefab
            // mid-fight.
            Utils.Load(_projectilePrefab);
        }

        public override void MakeShotToTarget(Vector3 target, float damageMultiplier)
        {
            Vector3 direction = target - firingPosition;

            // Speed equals distance over flight time. A target 30 away with a flight time of 1.0
            // gives a speed of 30, so every targeted rocket takes about the same time whatever the
            // range. The multiplier is not forwarded.
            MakeShotWithVelocity(direction, direction.magnitude / _flightTime);
        }

        public override void MakeShot(Vector3 dir, float damageMultiplier)
        {
            MakeShotWithVelocity(dir, _projectileVelocity);
        }

        private void MakeShotWithVelocity(Vector3 dir, float velocity)
        {
            // Re-read on every shot, and shared by all rockets in flight. Each landing checks
            // against the protagonist recorded at the latest shot.
            _targetDestructible = GameplayController.PlayerController.Protagonist.destructible;

            OccureShot();

            if (CanPlayMuzzleEffect() && muzzleEffect != null)
            {
                muzzleEffect.Play(visualPosition, dir.normalized);
            }

            ThrowableObject projectile = ThrowableObject.Create(_projectilePrefab);
            projectile.ReachedDestinationEvent += ProjectileCollided;
            // Attaching at a zero offset and then detaching places the projectile at the firing
            // dummy before it is thrown free.
            projectile.AttachTo(_firingDummy, Vector3.zero, Quaternion.identity);
            projectile.Detach();
            // The direction is passed as given, so a targeted shot passes an unnormalised vector
            // while the speed is passed separately.
            projectile.Throw(dir, null, velocity, _timeToLive);

            // Listeners get the projectile and a ray from the dummy along the launch direction,
            // and can track it until the matching finished-flight message.
            GameMessenger.Get<MessageMissileStartedFlight>().Send(projectile, new Ray(_firingDummy.position, dir));
        }

        private void ProjectileCollided(ThrowableObject throwable)
        {
            // Squared distance is compared with squared radii, which avoids a square root. With
            // radii 2 and 4, a landing 3 from the target gives 9: that is not below 4 but is below
            // 16, so the target takes reduced damage. A landing 5 away gives 25 and deals nothing.
            float distance = (throwable.transform.position - _targetDestructible.transform.position).sqrMagnitude;

            if (distance < Mathf.Pow(_fullDamageRadius, 2))
            {
                _targetDestructible.ReceiveDamage(this,
                                                  new ExplosiveDamageDescription(_damage.damage,
                                                                                 _damage.human_multiplier,
                                                                                 _damage.turrets_multiplier,
                                                                                 _damage.explosives_multiplier,
                                                                                 _damage.cover_damage,
                                                                                 false,
                                                                                 throwable.transform.position,
                                                                                 _damage.robot_shield_desc),
                                                  _targetDestructible);
            }
            else if (distance < Mathf.Pow(_reducedDamageRadius, 2))
            {
                _targetDestructible.ReceiveDamage(this,
                                                  new ExplosiveDamageDescription(_reducedDamage.damage,
                                                                                 _reducedDamage.human_multiplier,
                                                                                 _reducedDamage.turrets_multiplier,
                                                                                 _reducedDamage.explosives_multiplier,
                                                                                 _reducedDamage.cover_damage,
                                                                                 false,
                                                                                 throwable.transform.position,
                                                                                 _reducedDamage.robot_shield_desc),
                                                  _targetDestructible);
            }

            // Sent for every landing, including misses, so flight listeners always receive a start
            // and a finish.
            GameMessenger.Get<MessageMissileFinishedFlight>().Send(throwable);
        }

        /* methods_end */

    }
}
