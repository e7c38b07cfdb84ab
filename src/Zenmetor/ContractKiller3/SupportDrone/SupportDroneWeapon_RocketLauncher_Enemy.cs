/*
 * Enemy drone rocket launcher. Each shot throws a rocket from the firing point toward the target.
 * When the projectile reports reaching its destination, the player takes explosive damage at the
 * projectile's position, whatever the rocket struck. Init builds the damage from level data,
 * setting cover damage to the weapon's cover multiplier times level damage, and warms up the
 * rocket's materials by creating and destroying one instance.
 */
using UnityEngine;

using Zenmetor.Actor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	public class SupportDroneWeapon_RocketLauncher_Enemy : SupportDroneWeapon
	{
		private const string _projectilePrefab = "Assets/AssetBundles/Throwables/LawRocket.prefab";
		private const string _explosionSoundId = "exx_1";

		private float _timeToLive = 10.0f; // hardcoded time to live for project movement :( 
		private float _projectileVelocity = 20;	// to fly this speed
		private PlayerUnit _player;

		public float AimDuration { get { return _ref.rocket_aim_duration; } }

		public override void Init(Zenmetor.ContractKiller3.Model.SupportDroneWeaponRef weapon, Zenmetor.ContractKiller3.Model.SupportDroneWeaponLevelRef lvl)
		{
			base.Init(weapon, lvl);

			reloadTime = 0f;
			dispersion = 0f;
			silenced = false;

			playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;

			float coverDamage = weapon.rocket_cover_damage_multiplier;
			// Example: level damage 50 with cover multiplier 2 gives base damage 50 and cover
			// damage 100.
			_damage = new DamageDescription(lvl.damage, 1, 1, 1, coverDamage * lvl.damage, false, false, null);
			_ammoProvider = new AmmoDurableProvider(int.MaxValue, false); // no limit of ammo
			// This replaces the quality-based probability set above with 1.
			playHitEffectProbability = 1;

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
			// The player is fetched on the first impact and cached for later ones.
			if (_player == null)
			{
				_player = GameplayController.PlayerController.Protagonist;
			}

			if (_hitSound != null)
			{
				_hitSound.Play(throwable.transform.position);
			}

			// The damage is copied into an ExplosiveDamageDescription centred on the projectile,
			// keeping the multipliers, cover damage and shield block of _damage.
			_player.destructible.ReceiveDamage(
				this,
				new ExplosiveDamageDescription(_damage.damage, _damage.human_multiplier, _damage.turrets_multiplier, _damage.explosives_multiplier, _damage.cover_damage,
				                               false, throwable.transform.position, _damage.robot_shield_desc), null);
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
			return 0.99f;
		}

		public override void ApplyBonusEffect(float effect)
		{
			float coverDamage = _ref.rocket_cover_damage_multiplier;
			// Only base damage is scaled: with level damage 50, effect 0.5 and multiplier 2,
			// damage becomes 75 and cover damage stays 100. No shield block is set.
			_damage = new DamageDescription(_lvlRef.damage * (1 + effect), 1, 1, 1, coverDamage * _lvlRef.damage, false, false, null);
		}
	}
}
