using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An enemy's gun: held on the unit's mount, fired at a point or straight ahead, dropped when
	/// the unit dies. Its damage is the unit's, with its own value behind cover.
	/// </summary>
	public class AIWeapon : AmmoWeapon, ISelfMountingWeapon
	{
		private const string FIRING_DUMMY_NAME = "fire";

		protected AIWeaponProperties _properties;

		public float CurrentDamage { get { return _damage.damage; } }

		/// <summary>
		/// What the unit fights with this weapon (the player's destructible), set when the weapon
		/// is taken in hand.
		/// </summary>
		public Destructible.Destructible TargetDestructible { get; set; }

		/// <summary>
		/// Where the shots leave the gun: its firing dummy, or the gun itself without one.
		/// </summary>
		public Transform muzzle { get { return _firingDummy != null ? _firingDummy : transform; } }

		public virtual void Init(AIWeaponProperties properties)
		{
			_properties = properties;
			shotInterval = properties.shotInterval;
			reloadTime = properties.reloadTime;
			dispersion = properties.dispersion;
			bulletsPerShot = Mathf.Max(1, properties.pelletsPerShot);
			bulletsInBurst = Mathf.Max(1, properties.burstSize);
			projectileSpeed = properties.projectileVelocity;
			playHitEffectProbability = properties.playHitEffectProbability;
			silenced = false;
			_damage = new DamageDescription(properties.damage, 1, 1, 1, properties.damageInCover, false);
			_ammoProvider = new AmmoDurableProvider(properties.ammoCapacity, properties.ammoCapacity == 0);
			_globalDamageMultiplier = 1f;
			_firingDummy = FindDummyInTransform(transform, FIRING_DUMMY_NAME);
			InitSound(properties.shotSound);
		}

		public void ModifyWeaponDamage(float damage)
		{
			_damage.damage = damage;
		}

		/// <summary>
		/// The weapon's shots get another look (the tracer of that prefab).
		/// </summary>
		public virtual void OverrideEffect(string effectPath)
		{
			if (string.IsNullOrEmpty(effectPath))
				return;
			var effect = Utils.LoadAndInstantiate(effectPath);
			if (effect != null)
				ShotEffect = effect.GetComponent<WeaponShotEffect>();
		}

		public virtual void MakeShotToTarget(Vector3 target, float damageMultiplier)
		{
			MakeShot((target - firingPosition).normalized, damageMultiplier);
		}

		public void MakeStraightShot(float damageMultiplier)
		{
			MakeShot(transform.forward, damageMultiplier);
		}

		public void MountTo(Transform mount)
		{
			transform.parent = mount;
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			var body = GetComponent<Rigidbody>();
			if (body != null)
				body.isKinematic = true;
		}

		/// <summary>
		/// Falls from the dead unit's hands.
		/// </summary>
		public void Drop()
		{
			transform.parent = null;
			var body = GetComponent<Rigidbody>();
			if (body != null)
				body.isKinematic = false;
		}
	}
}
