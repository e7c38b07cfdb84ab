using System;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A firearm with a clip. A shot takes a round, is heard (unless silenced) and sends each of
	/// its bullets along the aim, turned at random by up to the dispersion angle. A bullet hits the
	/// colliders of collisionLayerMask in its way, one hit for each body (the head when it is
	/// among them); a weapon with a shot effect draws its tracer at projectileSpeed and marks the
	/// surface when the tracer gets there. Damage is the weapon's own, scaled by the shot's
	/// multiplier and the global damage multiplier.
	/// </summary>
	public class AmmoWeapon : Weapon, IAmmoWeapon
	{
		private const float MAX_SHOT_DISTANCE = 1000f;

		public LayerMask collisionLayerMask;

		public MuzzleEffect muzzleEffect;

		public float shotInterval { get; protected set; }
		public float reloadTime { get; protected set; }
		public float dispersion { get; protected set; }
		public float playHitEffectProbability { get; protected set; }
		public int bulletsPerShot { get; protected set; }
		public int bulletsInBurst { get; protected set; }
		public float projectileSpeed { get; protected set; }
		public bool isReloading { get; private set; }

		public IAmmoProvider ammoProvider { get { return _ammoProvider; } }
		public long ammo { get { return _ammoProvider != null ? _ammoProvider.ammoCurrent : 0; } }
		public long ammoCapacity { get { return _ammoProvider != null ? _ammoProvider.ammoCapacity : 0; } }

		public float singleBulletDamage { get { return _damage.damage / Mathf.Max(1, bulletsPerShot); } }

		protected IAmmoProvider _ammoProvider;
		protected Transform _firingDummy;
		protected float _globalDamageMultiplier = 1f;
		protected WeaponShotEffect ShotEffect;

		private ISoundEffect _shotSound;
		private ISoundEffect _reloadSound;
		private WeaponProjectilesController _projectiles;
		private float _shotDamageMultiplier = 1f;

		protected override void Awake()
		{
			base.Awake();
			bulletsPerShot = 1;
			bulletsInBurst = 1;
			playHitEffectProbability = 1f;
		}

		protected virtual void Update()
		{
			if (_projectiles != null)
				_projectiles.Update();
		}

		protected override void OnDestroy()
		{
			if (_shotSound != null)
				_shotSound.Dispose();
			if (_reloadSound != null)
				_reloadSound.Dispose();
			base.OnDestroy();
		}

		/// <summary>
		/// Where the bullets start from.
		/// </summary>
		protected virtual Vector3 firingPosition
		{
			get { return _firingDummy != null ? _firingDummy.position : transform.position; }
		}

		/// <summary>
		/// Where the shot is seen to start from (the muzzle).
		/// </summary>
		protected virtual Vector3 visualPosition
		{
			get { return _firingDummy != null ? _firingDummy.position : transform.position; }
		}

		/// <summary>
		/// The angle between the aim and the farthest a bullet may stray, in degrees: the
		/// dispersion is already that angle.
		/// </summary>
		public static float DispersionToSpreadAngle(float dispersion)
		{
			return dispersion;
		}

		public void SetupGlobalDamageMultiplier(float multiplier)
		{
			_globalDamageMultiplier = multiplier;
		}

		protected void InitSound(string soundId)
		{
			if (_shotSound != null)
				_shotSound.Dispose();
			_shotSound = string.IsNullOrEmpty(soundId) ? null : Zenmetor.SoundManager.SoundManager.Instance.GetEffect(soundId);
		}

		protected void InitReloadSound(string soundId)
		{
			if (_reloadSound != null)
				_reloadSound.Dispose();
			_reloadSound = string.IsNullOrEmpty(soundId) ? null : Zenmetor.SoundManager.SoundManager.Instance.GetEffect(soundId);
		}

		/// <summary>
		/// The child of that name, searched through the whole hierarchy.
		/// </summary>
		protected static Transform FindDummyInTransform(Transform root, string dummyName)
		{
			if (root.name == dummyName)
				return root;
			foreach (var child in root.GetComponentsInChildren<Transform>(true))
			{
				if (child.name == dummyName)
					return child;
			}
			return null;
		}

		public virtual bool CheckShotAbility()
		{
			return !isReloading && _ammoProvider != null && _ammoProvider.AnyAmmoLeft();
		}

		protected virtual bool CanPlayMuzzleEffect()
		{
			return true;
		}

		/// <summary>
		/// A round is spent and the shot is heard.
		/// </summary>
		protected virtual void OccureShot()
		{
			if (_ammoProvider != null)
				_ammoProvider.DecreaseAmmo(1);
			if (_shotSound != null)
				_shotSound.Play(visualPosition);
			if (!silenced)
				GameMessenger.Get<MessageShotOccured>().Send(this);
		}

		public virtual void MakeShot(Vector3 dir, float damageMultiplier)
		{
			OccureShot();
			if (CanPlayMuzzleEffect() && muzzleEffect != null)
				muzzleEffect.Play(visualPosition, dir.normalized, 1f);

			_shotDamageMultiplier = damageMultiplier;
			for (int i = 0; i < Mathf.Max(1, bulletsPerShot); ++i)
				ShootBullet(Disperse(dir.normalized, dispersion));
		}

		/// <summary>
		/// The direction turned by a random angle of up to maxAngle degrees, about a random axis
		/// across it.
		/// </summary>
		protected static Vector3 Disperse(Vector3 dir, float maxAngle)
		{
			if (maxAngle <= 0f)
				return dir;
			Vector3 across = Vector3.Cross(dir, UnityEngine.Random.onUnitSphere);
			if (across.sqrMagnitude < 1e-6f)
				across = Vector3.Cross(dir, Vector3.up);
			return Quaternion.AngleAxis(UnityEngine.Random.Range(0f, maxAngle), across.normalized) * dir;
		}

		private void ShootBullet(Vector3 dir)
		{
			var hits = Physics.RaycastAll(firingPosition, dir, MAX_SHOT_DISTANCE);
			hits = Array.FindAll(hits, hit => hit.collider != null && (collisionLayerMask.value & (1 << hit.collider.gameObject.layer)) != 0);
			Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

			bool withHitEffect = UnityEngine.Random.value < playHitEffectProbability;
			if (ShotEffect != null && projectileSpeed > 0f)
			{
				if (_projectiles == null)
				{
					_projectiles = new WeaponProjectilesController();
					_projectiles.ProcessHit = OnProjectileHit;
					_projectiles.Init(projectileSpeed, ShotEffect);
				}
				bool miss = hits.Length == 0;
				var first = miss ? new RaycastHit() : hits[0];
				_projectiles.MakeShot(visualPosition, dir, miss ? MAX_SHOT_DISTANCE : first.distance, miss, first);
				if (!miss)
					DamageAffected(hits);
			}
			else
			{
				if (hits.Length > 0)
					ProcessHit(hits[0].collider, hits[0].point, hits[0].normal, withHitEffect);
				DamageAffected(hits);
			}
		}

		private void OnProjectileHit(ref RaycastHit hit, bool withHitEffect)
		{
			if (hit.collider != null && UnityEngine.Random.value < playHitEffectProbability)
				ProcessHit(hit.collider, hit.point, hit.normal, withHitEffect);
		}

		private void DamageAffected(RaycastHit[] hits)
		{
			if (_shotDamageMultiplier <= float.Epsilon)
				return;
			foreach (var hit in GetAffectedElements(hits))
			{
				var hitable = hit.collider.GetComponent<Hitable>();
				if (hitable == null && hit.collider.attachedRigidbody)
					hitable = hit.collider.attachedRigidbody.GetComponent<Hitable>();
				if (hitable == null || hitable.destructible == null)
					continue;

				float baseDamage = _damage.damage, baseCoverDamage = _damage.cover_damage;
				_damage.damage = baseDamage * _shotDamageMultiplier * _globalDamageMultiplier;
				try
				{
					Damage(hitable, hit.distance, hit.point);
				}
				finally
				{
					_damage.damage = baseDamage;
					_damage.cover_damage = baseCoverDamage;
				}
			}
		}

		public void StartReloading()
		{
			if (isReloading)
				return;
			isReloading = true;
			if (_reloadSound != null)
				_reloadSound.Play(visualPosition);
		}

		public void AbortReloading()
		{
			isReloading = false;
		}

		public void FinishReloading()
		{
			isReloading = false;
			if (_ammoProvider != null)
				_ammoProvider.Reload();
			GameMessenger.Get<MessageAmmoChanged>().Send(this, ammo, ammoCapacity);
		}
	}
}
