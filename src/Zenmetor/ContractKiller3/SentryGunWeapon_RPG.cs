/*
 * Rocket launcher for a sentry: each shot spawns a projectile at the fire dummy, throws it, and on
 * arrival deals explosive damage to the player according to distance. Two bands come from the
 * template radii: within full_dmg_radius the full damage applies and within reduced_dmg_radius the
 * reduced damage applies, each scaled by the shot's multiplier; beyond that nothing is dealt.
 * Shots at a target pick a speed so the flight lasts about _flightTime, while other shots fly at a
 * fixed speed. Missile start and finish messages bracket every projectile.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SentryGun;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	public class SentryGunWeapon_RPG : SentryGunWeapon_Base
	{
		const string _projectilePrefab = "Assets/AssetBundles/Throwables/EnemyRPGranade.prefab";
		const string _explosionSoundId = "exx_1";

		/// <summary>
		/// Default radii; Init replaces both with the template values.
		/// </summary>
		private float _fullDamageRadius = 2.0f;
		private float _reducedDamageRadius = 4.0f;
		/// <summary>
		/// Lifetime passed to every Throw.
		/// </summary>
		private float _timeToLive = 10.0f;
		private float _flightTime = 1.0f;

		private float _projectileVelocity = 20;

		Zenmetor.Destructible.Destructible _targetDestructible;
		DamageDescription _reducedDamage;
		ISoundEffect _explosionEffect;
		ISoundEffectInstance _explosionSoundInstance;

		// SentryGunWeapon_Base Members
		public override void Init(
			SentryGunRef sentryGunRef,
			SentryGunTemplateRef templateRef,
			SentryGunInitialData initialData)
		{
			shotInterval = Utils.GetShotInterval(templateRef.fire_rate);

			reloadTime = 0;			// nevermind
			dispersion = 0;			// nevermind
			silenced = false;		// nevermind
			playHitEffectProbability = 1f;
			_fullDamageRadius = templateRef.full_dmg_radius;
			_reducedDamageRadius = templateRef.reduced_dmg_radius;
			_damage = new DamageDescription(initialData.Damage, 1, 0, 1, initialData.DamageThroughCover, templateRef.is_stun, false, null);
			_reducedDamage = new DamageDescription(initialData.DamageReduced, 1, 0, 1, initialData.DamageReduced, false, false, null);
			_ammoProvider = new AmmoDurableProvider(int.MaxValue, true);
			// Projectiles start from the child found under the name "fire".
			_firingDummy = FindDummyInTransform(transform, "fire");

			_explosionEffect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(_explosionSoundId);

			InitSound(templateRef.shoot_sound_id);
			InitReloadSound(templateRef.reload_sound_id);

			// Loads the projectile prefab once in Init, ahead of the first Create.
			Utils.Load(_projectilePrefab);
		}

		public override void MakeShotToTarget(Vector3 target, float damageMultiplier)
		{
			Vector3 dir = target - firingPosition;
			// velocity = distance / _flightTime: a target 15 units away gives 15 units/s and a 1 s
			// flight, while a target at the firing position gives velocity 0.
			MakeShotWithVelocity(dir, dir.magnitude / _flightTime, damageMultiplier);
		}

		public override void MakeForwardShot(float damageMultiplier)
		{
			MakeShot(transform.forward, damageMultiplier);
		}

		public override void MakeShot(Vector3 dir, float damageMultiplier)
		{
			MakeShotWithVelocity(dir, _projectileVelocity, damageMultiplier);
		}

		private void MakeShotWithVelocity(Vector3 dir, float velocity, float damageMultiplier)
		{
			// Re-read on every shot; ProjectileCollided uses whatever value is stored when the
			// projectile arrives.
			_targetDestructible = Zenmetor.ContractKiller3.GameplayController.PlayerController.Protagonist.destructible;
			OccureShot();
			if (CanPlayMuzzleEffect() && muzzleEffect != null)
				muzzleEffect.Play(visualPosition, dir.normalized, 1);

			ThrowableObject obj = ThrowableObject.Create(_projectilePrefab);
			// The lambda captures this shot's multiplier, so each projectile applies its own.
			obj.ReachedDestinationEvent += t => ProjectileCollided(t, damageMultiplier);
			// Attaching with zero offset and identity rotation, then detaching, places the
			// projectile at the dummy before Throw.
			obj.AttachTo(_firingDummy, Vector3.zero, Quaternion.identity);
			obj.Detach();
			obj.Throw(dir, null, velocity, _timeToLive);
			GameMessenger.Get<MessageMissileStartedFlight>().Send(obj, new Ray(_firingDummy.position, dir), false);
		}

		private void ProjectileCollided(ThrowableObject throwable, float damageMultiplier)
		{
			// The explosion sound plays at the impact point whatever the distance to the player.
			_explosionEffect.Play(throwable.transform.position);

			// Squared distances avoid a square root. With radii 2 and 4, an impact 3 units away
			// gives 9, which is not below 4 but is below 16, so the reduced band applies; at 4
			// units or more nothing is dealt.
			float sqrDist = ( throwable.transform.position - _targetDestructible.transform.position ).sqrMagnitude;
			if (sqrDist < (_fullDamageRadius * _fullDamageRadius))
			{

				_targetDestructible.ReceiveDamage(this,
					new ExplosiveDamageDescription(
						_damage.damage * damageMultiplier, 
						_damage.human_multiplier, _damage.turrets_multiplier, _damage.explosives_multiplier, _damage.cover_damage,
						false,
						throwable.transform.position,
						_damage.robot_shield_desc),
					_targetDestructible);
			}
			else if (sqrDist < (_reducedDamageRadius * _reducedDamageRadius))
			{
				_targetDestructible.ReceiveDamage(this,
					new ExplosiveDamageDescription(
						_reducedDamage.damage * damageMultiplier, 
						_reducedDamage.human_multiplier, _reducedDamage.turrets_multiplier, _reducedDamage.explosives_multiplier, _reducedDamage.cover_damage,
						false,
						throwable.transform.position,
						_reducedDamage.robot_shield_desc),
					_targetDestructible);
			}

			// Sent for every arrival, whether or not damage was dealt.
			GameMessenger.Get<MessageMissileFinishedFlight>().Send(throwable, false);
		}
	}
}
