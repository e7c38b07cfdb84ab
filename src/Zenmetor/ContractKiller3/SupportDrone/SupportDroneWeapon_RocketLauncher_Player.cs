/*
 * Player drone rocket launcher. A shot throws a rocket from the firing point toward the target.
 * When the projectile reports reaching its destination, every actor the owning drone's units
 * controller finds within the explosion radius of the impact takes explosive damage. That damage
 * includes a robot-shield part that is rolled for a critical hit on each impact. Init builds the
 * damage from level data, takes the radius from the weapon reference, attaches a shield block, and
 * warms up the rocket's materials with one instance that it then destroys.
 */
using System;

using UnityEngine;

using Zenmetor.Actor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	public class SupportDroneWeapon_RocketLauncher_Player : SupportDroneWeapon
	{
		private const string _projectilePrefab = "Assets/AssetBundles/Throwables/LawRocket.prefab";
		private const string _explosionSoundId = "exx_1";

		/// <summary>
		/// Replaced by the weapon's explosion_radius in Init.
		/// </summary>
		private float _damageRadius = 2.0f; // hardcoded damage radius distance
		private float _timeToLive = 10.0f; // hardcoded time to live for project movement :( 
		private float _projectileVelocity = 20;	// to fly this speed

		public override void Init(Zenmetor.ContractKiller3.Model.SupportDroneWeaponRef weapon, Zenmetor.ContractKiller3.Model.SupportDroneWeaponLevelRef lvl)
		{
			base.Init(weapon, lvl);

			reloadTime = 0f;
			dispersion = 0f;
			silenced = false;

			playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;

			_damage = new DamageDescription(lvl.damage, 1, 1, 1, false, false, null);
			_ammoProvider = new AmmoDurableProvider(int.MaxValue, false); // no limit of ammo
			// This replaces the quality-based probability set above with 1.
			playHitEffectProbability = 1;

			_damageRadius = weapon.explosion_radius;

			DamageDescription.RobotShieldDesc shieldDamage = new DamageDescription.RobotShieldDesc();
			shieldDamage.damage = _lvlRef.robot_shield_basic_damage;
			shieldDamage.bleedThrough = _lvlRef.robot_shield_bleed_through;
			shieldDamage.isCritical = false;
			shieldDamage.distortion = _lvlRef.robot_shield_distortion;
			// The shield block is created once here and changed on every impact; ApplyBonusEffect
			// carries it over into the new damage.
			_damage.robot_shield_desc = shieldDamage;

			WarmUp();
		}

		void WarmUp()
		{
			ThrowableObject throwable = ThrowableObject.Create(_projectilePrefab);
			Zenmetor.ContractKiller3.WarmUp.WarmUpAllMaterialsIn(throwable.gameObject);
			GameObject.Destroy(throwable.gameObject);
		}

		private void MakeShotWithVelocity(Vector3 dir, float velocity)
		{
      OccureShot();
      if (CanPlayMuzzleEffect() && muzzleEffect != null)
      {
        muzzleEffect.Play(visualPosition, dir.normalized, 1f);
      }

			ThrowableObject throwable = ThrowableObject.Create(_projectilePrefab);
			throwable.ReachedDestinationEvent += ProjectileCollided;
			// Attaching with zero offset and identity rotation and then detaching starts the
			// rocket at the firing dummy.
			throwable.AttachTo(_firingDummy, Vector3.zero, Quaternion.identity);
			throwable.Detach();
			throwable.Throw(dir, null, velocity, _timeToLive);
		}

		void ProjectileCollided(ThrowableObject throwable)
		{
			// Requires owner to be a GameObject carrying a SupportDrone, because that drone's
			// units controller supplies the targets.
			SupportDrone drone = (owner as GameObject).GetComponent<SupportDrone>();

			if (_hitSound != null)
			{
				_hitSound.Play(throwable.transform.position);
			}

			// The shared block is reset before each roll, so an earlier critical does not carry
			// over. Example: critical chance 10 and critical damage 2 turn basic damage 30 into 60
			// on about one impact in ten.
			if (_damage.robot_shield_desc != null)
			{
				_damage.robot_shield_desc.damage = _lvlRef.robot_shield_basic_damage;
				_damage.robot_shield_desc.isCritical = false;

				float random = UnityEngine.Random.Range(0f, 100f);
				if (random < _lvlRef.robot_shield_critical_chance)
				{
					_damage.robot_shield_desc.damage *= _lvlRef.robot_shield_critical_damage;
					_damage.robot_shield_desc.isCritical = true;
				}
			}

			//hit all enemies in radius
			drone.unitsController
				.GetActorsInRadius(throwable.transform.position, _damageRadius)
				.ForEach((un) => un.destructible.ReceiveDamage(this, new ExplosiveDamageDescription(_damage.damage, _damage.human_multiplier, _damage.turrets_multiplier, _damage.explosives_multiplier, _damage.cover_damage,
					 false, throwable.transform.position, _damage.robot_shield_desc), un.destructible)
				);
		}

		public override void MakeShotToTarget(Vector3 target, float damageMultiplier = 1f)
		{
			base.MakeShotToTarget(target, damageMultiplier);
			// The offset to the target is passed unnormalised as the direction; the speed is given
			// separately.
			MakeShotWithVelocity(target - firingPosition, _projectileVelocity);
		}

		public override float GetMinTargetingAngleCos()
		{
			return 0.999f;
		}

		public override void ApplyBonusEffect(float effect)
		{
			// Keeps the existing shield block, or null if no damage was built yet, and scales only
			// base damage. Example: level damage 40 with effect 0.5 gives 60.
			DamageDescription.RobotShieldDesc shield = _damage == null ? null : _damage.robot_shield_desc;
			_damage = new DamageDescription(_lvlRef.damage * (1 + effect), 1, 1, 1, false, false, shield);
		}
	}
}
