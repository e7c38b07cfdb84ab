/*
 * Fires an enemy rocket as a thrown projectile and hurts the player by distance when it lands.
 * MakeShotToTarget picks a speed so the flight lasts the configured time, and MakeShot uses the
 * weapon's fixed projectile speed. Both go through Launch, which plays the muzzle effect, spawns
 * and throws the rocket and announces the flight. The rocket's arrival event calls Explode, which
 * announces the end and chooses full, reduced or no damage. Init must run before any shot so the
 * reduced damage exists.
 */
using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An enemy's rocket launcher: the rocket flies to the aimed point in rocketFlightTime seconds
	/// and its blast hurts the player fully within the inner radius, with the reduced damage within
	/// the outer one. A modified launcher (its rockets given another look) fires massive rockets.
	/// </summary>
	public class AIRpgWeapon : AIWeapon
	{
		private const string PROJECTILE_PREFAB = "Assets/AssetBundles/Throwables/EnemyRPGranade.prefab";
		/// <summary>
		/// Seconds passed to Throw as the rocket's lifetime.
		/// </summary>
		private const float PROJECTILE_LIFE_TIME = 10f;

		/// <summary>
		/// Sent with both flight messages; Init clears it, and OverrideEffect sets it only for a
		/// non-empty path.
		/// </summary>
		public bool modified { get; private set; }

		private DamageDescription _reducedDamage;

		public override void Init(AIWeaponProperties properties)
		{
			base.Init(properties);
			// reducedDamage serves as both the damage and the cover damage, with all target
			// multipliers at 1.
			_reducedDamage = new DamageDescription(properties.reducedDamage, 1, 1, 1, properties.reducedDamage, false);
			modified = false;
		}

		public override void OverrideEffect(string effectPath)
		{
			base.OverrideEffect(effectPath);
			modified = !string.IsNullOrEmpty(effectPath);
		}

		public override void MakeShotToTarget(Vector3 target, float damageMultiplier)
		{
			// Example: a target 20 units away with rocketFlightTime 0.5 gives speed 40, so the
			// rocket arrives in 0.5 s. A non-positive flight time falls back to 1 s, which makes
			// the speed equal to the distance.
			Vector3 direction = target - firingPosition;
			float flightTime = _properties.rocketFlightTime > 0f ? _properties.rocketFlightTime : 1f;
			Launch(direction, direction.magnitude / flightTime, damageMultiplier);
		}

		public override void MakeShot(Vector3 dir, float damageMultiplier)
		{
			Launch(dir, projectileSpeed, damageMultiplier);
		}

		private void Launch(Vector3 direction, float velocity, float damageMultiplier)
		{
			OccureShot();
			if (CanPlayMuzzleEffect() && muzzleEffect != null)
				muzzleEffect.Play(visualPosition, direction.normalized, 1f);

			ThrowableObject rocket = ThrowableObject.Create(PROJECTILE_PREFAB);
			// The lambda captures damageMultiplier, so each rocket keeps the multiplier of its own
			// shot.
			rocket.ReachedDestinationEvent += throwable => Explode(throwable, damageMultiplier);
			Transform from = _firingDummy != null ? _firingDummy : transform;
			// Puts the rocket at the firing point with zero offset and rotation, then frees it
			// from that parent before the throw.
			rocket.AttachTo(from, Vector3.zero, Quaternion.identity);
			rocket.Detach();
			rocket.Throw(direction, null, velocity, PROJECTILE_LIFE_TIME);
			GameMessenger.Get<MessageMissileStartedFlight>().Send(rocket, new Ray(from.position, direction), modified);
		}

		private void Explode(ThrowableObject rocket, float damageMultiplier)
		{
			GameMessenger.Get<MessageMissileFinishedFlight>().Send(rocket, modified);
			// A zero or negative multiplier still sends the finished message but deals no damage.
			if (damageMultiplier <= float.Epsilon)
				return;
			var player = GameplayController.PlayerController.Protagonist.destructible;
			// Squared values avoid a square root. With inner 3 and outer 6, a player at distance 4
			// gives 16, which is not below 9 but is below 36, so reduced damage applies; at
			// distance 7 there is none.
			float sqrDistance = (rocket.transform.position - player.transform.position).sqrMagnitude;
			float inner = _properties.fullDamageRadius;
			float outer = _properties.reducedDamageRadius;
			DamageDescription damage = null;
			// The inner test comes first, so full damage wins; if outer is not larger than inner,
			// reduced damage never applies.
			if (sqrDistance < inner * inner)
				damage = _damage;
			else if (sqrDistance < outer * outer)
				damage = _reducedDamage;
			if (damage != null)
				player.ReceiveDamage(this, new ExplosiveDamageDescription(damage.damage * damageMultiplier * _globalDamageMultiplier, damage.human_multiplier, damage.turrets_multiplier, damage.explosives_multiplier, damage.cover_damage * damageMultiplier * _globalDamageMultiplier, false, rocket.transform.position, null), player);
		}
	}
}
