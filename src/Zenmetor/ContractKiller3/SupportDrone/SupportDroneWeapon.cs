/*
 * Holds the cooldown and robot-shield damage logic shared by the support drone weapons. Init
 * stores the weapon and level reference data, fetches the optional hit sound, and uses the "fire"
 * child transform as the firing point when it is found. Update adds the frame time to a shot
 * timer, and each MakeShot call resets that timer and ends the initial cooldown. Available
 * compares the timer with either the initial cooldown or the regular one.
 */
using System;

using UnityEngine;

using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	public abstract class SupportDroneWeapon : ISupportDroneWeapon
	{
		protected string FIRING_DUMMY_NAME = "fire";

		/// <summary>
		/// Set by SetInitialColdown; while it is true, Available checks against initial_cooldown
		/// instead of cooldown.
		/// </summary>
		private bool _initialCooldown = false;
		private float _lastShotTimePassed = 0;

		protected SupportDroneWeaponRef _ref;
		protected SupportDroneWeaponLevelRef _lvlRef;

		protected ISoundEffect _hitSound;

		/// <summary>
		/// The scale of the muzzle flash of the ray weapons (heal, shield).
		/// </summary>
		[SerializeField]
		protected float _muzzleEffectAlpha = 1f;

		public override void SetInitialColdown ()
		{
			_initialCooldown = true;
			_lastShotTimePassed = 0;
		}

		public override void Init (SupportDroneWeaponRef weapon, SupportDroneWeaponLevelRef lvl)
		{
			_ref = weapon;
			_lvlRef = lvl;

			if (!string.IsNullOrEmpty(weapon.hit_sound_id))
			{
				// Fetched only when an id is configured; otherwise _hitSound stays null, and the
				// rocket launchers check for null before playing it.
				_hitSound = SoundManager.SoundManager.Instance.GetEffect(weapon.hit_sound_id);
			}

			Transform firingDummyTranform = FindDummyInTransform(transform, FIRING_DUMMY_NAME);

			if (firingDummyTranform != null)
			{
				_firingDummy = firingDummyTranform;
			}
		}

		public override void MakeShotToUnit(Unit player, float damageMultiplier = 1f)
		{
			_initialCooldown = false;
			_lastShotTimePassed = 0;
		}

		public override void MakeShotToTarget(Vector3 target, float damageMultiplier = 1f)
		{
			_initialCooldown = false;
			_lastShotTimePassed = 0;
		}

		public override bool Available
		{
			get
			{
				if (_initialCooldown)
				{
					// Example: with initial_cooldown 3, a weapon reset by SetInitialColdown
					// becomes available once more than 3 seconds of Update time have passed. After
					// its first shot, the regular cooldown applies.
					return _lastShotTimePassed > _lvlRef.initial_cooldown;
				}

				return _lastShotTimePassed > _lvlRef.cooldown;
			}
		}

		protected override void Update()
		{
			base.Update();

			_lastShotTimePassed += Time.deltaTime;
		}

		/// <summary>
		/// -1 is the smallest value a cosine can take.
		/// </summary>
		public override float GetMinTargetingAngleCos()
		{
			return -1.0f;
		}

		public override DroneWeaponType GetWeaponType()
		{
			return _ref.weapon_type;
		}

		protected override DamageDescription ModifyDamage(DamageDescription damage, float distance)
		{
			DamageDescription.RobotShieldDesc shieldDamage = new DamageDescription.RobotShieldDesc();
			shieldDamage.damage = _lvlRef.robot_shield_basic_damage;
			shieldDamage.bleedThrough = _lvlRef.robot_shield_bleed_through;
			shieldDamage.isCritical = false;
			shieldDamage.distortion = _lvlRef.robot_shield_distortion;

			// The roll is a percentage. A critical chance of 25 succeeds on rolls below 25, about
			// one call in four, and multiplies the basic shield damage.
			float random = UnityEngine.Random.Range(0f, 100f);
			if (random < _lvlRef.robot_shield_critical_chance)
			{
				shieldDamage.damage *= _lvlRef.robot_shield_critical_damage;
				shieldDamage.isCritical = true;
			}

			damage.robot_shield_desc = shieldDamage;

			return damage;
		}
	}
}
