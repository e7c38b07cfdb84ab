/*
 * Minigun weapon for a sentry. Each shot runs the base shot and announces an enemy shot at the
 * player; when the damage multiplier is above zero, it also applies full damage straight to the
 * protagonist's destructible. Forward shots add a small random spread, and shots at a target aim
 * from the firing position.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	public class SentryGunWeapon_Minigun : SentryGunWeapon_Base
	{
		private Zenmetor.Destructible.Destructible _playerDestructible;
		private Unit _owner;

		// SentryGunWeapon_Base Members
		public override void Init(
			SentryGunRef sentryGunRef,
			SentryGunTemplateRef templateRef,
			SentryGunInitialData initialData)
		{
			// Sets the tick that ActiveMinigunState passes to StartShoot for its bursts.
			shotInterval = Utils.GetShotInterval(templateRef.fire_rate);

			reloadTime = 0;			// nevermind
			dispersion = 0;			// nevermind
			silenced = false;		// nevermind
			playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;
			_damage = new DamageDescription(initialData.Damage, 1,0,1, initialData.DamageThroughCover, templateRef.is_stun, false, null);
			// int.MaxValue rounds, so the gun does not run out in play.
			_ammoProvider = new AmmoDurableProvider(int.MaxValue, false);

			InitSound(templateRef.shoot_sound_id);
			InitReloadSound(templateRef.reload_sound_id);
		}

		public override void MakeShot(Vector3 dir, float damageMultiplier)
		{
			base.MakeShot(dir, damageMultiplier);
			// The owner cast is cached on first use; while the cast yields null, it is retried on
			// each shot.
			if (_owner == null)
				_owner = owner as Unit;
			GameMessenger.Get<MessageEnemyShootToPlayer>().Send(_owner);

			// Only whether the multiplier is above float.Epsilon matters: any such value deals the
			// full _damage.damage, and 0 leaves only the base shot and the message.
			if (damageMultiplier > float.Epsilon)
				DealDamage(false);
		}

		public override void MakeForwardShot(float damageMultiplier)
		{
			Vector3 dir = transform.forward;
			// insideUnitSphere has radius 1, so the offset is at most 0.03 long, and dir is not
			// normalised.
			dir += 0.03f * UnityEngine.Random.insideUnitSphere;

			MakeShot(dir, damageMultiplier);
		}

		public override void MakeShotToTarget(Vector3 target, float damageMultiplier)
		{
			Vector3 dir = target - firingPosition;
			MakeShot(dir, damageMultiplier);
		}

		private void DealDamage(bool stationaryDamage)
		{
			// The protagonist's destructible is looked up once and cached.
			if (_playerDestructible == null)
				_playerDestructible = GameplayController.PlayerController.Protagonist.destructible;

			float damage;
			// Every call shown passes false, so damage is _damage.damage.
			if (stationaryDamage)
				damage = 50f;
			else
				damage = _damage.damage;
			// The hit uses the weapon's forward and the player's own position rather than the shot
			// direction, so spread never decides whether damage lands.
			DamageDescription dmg = new ProjectileDamageDescription(
				damage,
				_damage.human_multiplier, _damage.turrets_multiplier, _damage.explosives_multiplier, _damage.cover_damage, _damage.stun, _damage.critical,
				transform.forward,
				_playerDestructible.transform.position,
				1f,
				null);
			_playerDestructible.ReceiveDamage(this, dmg, null);
		}
	}
}
