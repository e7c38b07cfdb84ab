using System;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.Destructible
{
	/// <summary>
	/// The hit points of a body, itself a part that can be hit. A hit goes through, in order: the robot shield (it takes the hit,
	/// letting only the bleed-through share reach the hit points), the shield points, then the hit
	/// points. When they run out, the owner (IDestructible up the hierarchy) is told it is ready to
	/// be destructed, at once or, with deferred death, on DieApply.
	/// </summary>
	public class Destructible : Hitable
	{
		public delegate void ReceiveDamageEventDelegate(Destructible destructible, IWeapon weapon, DamageDescription damage, Hitable hitable);

		public event ReceiveDamageEventDelegate receiveDamageEvent;

		/// <summary>
		/// Carries the change of the robot shield: negative when hit, positive when it recovers.
		/// </summary>
		public event Action<float> receiveShieldDamageEvent;

		/// <summary>
		/// The full hit points; Reset makes them current.
		/// </summary>
		public float totalHP = 100f;

		public float hp { get; set; }

		/// <summary>
		/// The share of totalHP that can't be had back: maxHP is what is left of it.
		/// </summary>
		public float blockedHP
		{
			get { return _blockedHP; }
			set
			{
				_blockedHP = Mathf.Clamp01(value);
				hp = Mathf.Min(hp, maxHP);
			}
		}

		public float maxHP
		{
			get { return totalHP * (1f - _blockedHP); }
		}

		/// <summary>
		/// Shield points, spent before the hit points.
		/// </summary>
		public float Shield { get; set; }

		public bool isDestructed { get; private set; }

		/// <summary>
		/// When set, running out of hit points waits for DieApply (the other side of a match
		/// decides the death).
		/// </summary>
		public bool useDefferedDeath;

		public Vector3 lastHitPoint { get; private set; }

		/// <summary>
		/// Hit points lost to the last hit.
		/// </summary>
		public float lastDeltaHP { get; private set; }

		public bool HasRobotShield { get { return RobotShieldMax > 0f; } }
		public float RobotShieldMax { get; private set; }
		public float RobotShieldCur { get; private set; }

		public virtual bool ignoreDamage { get { return !enabled; } }

		float _blockedHP;
		bool _invulnerable;
		float _robotShieldRecoveryDelay;
		float _robotShieldRecoveryBaseN;
		float _robotShieldDistortion;
		float _robotShieldLastHitTime;

		IWeapon _deathWeapon;
		DamageDescription _deathDamage;
		Hitable _deathHitable;

		protected virtual void Awake()
		{
			Reset();
		}

		/// <summary>
		/// Whole again: full hit points and robot shield, no shield points.
		/// </summary>
		public void Reset()
		{
			hp = maxHP;
			isDestructed = false;
			Shield = 0f;
			RobotShieldCur = RobotShieldMax;
			_deathWeapon = null;
			_deathDamage = null;
			_deathHitable = null;
		}

		/// <summary>
		/// For a body used again: also drops the blocked share and the invulnerability.
		/// </summary>
		public void ReInit()
		{
			_blockedHP = 0f;
			_invulnerable = false;
			Reset();
		}

		public bool IsInvulnerable()
		{
			return _invulnerable;
		}

		public void SetupInvulnerability(bool enabled, Component unit)
		{
			_invulnerable = enabled;
		}

		/// <summary>
		/// The robot shield recovers baseN points a second once recoveryDelaySec have passed since
		/// its last hit, slowed by that hit's distortion.
		/// </summary>
		public void InitRobotShield(float capacity, float recoveryDelaySec, float recoveryBaseN)
		{
			RobotShieldMax = capacity;
			RobotShieldCur = capacity;
			_robotShieldRecoveryDelay = recoveryDelaySec;
			_robotShieldRecoveryBaseN = recoveryBaseN;
		}

		/// <summary>
		/// The part of the damage that counts for this body.
		/// </summary>
		protected virtual float GetActualDamage(DamageDescription damage)
		{
			return damage.damage;
		}

		/// <summary>
		/// Shield points take what they can of the damage; the rest is returned.
		/// </summary>
		protected float ApplyShield(float damage)
		{
			if (Shield <= 0f || damage <= 0f)
				return damage;
			float absorbed = Mathf.Min(Shield, damage);
			Shield -= absorbed;
			return damage - absorbed;
		}

		/// <summary>
		/// While the robot shield holds, it takes the hit (the weapon's shield damage, or the whole
		/// damage for a weapon without one) and only the bleed-through share goes on. It keeps the
		/// hit's distortion (a percent, as the weapon page shows it), clamped to the common maximum;
		/// a hit without one puts it back to 0.
		/// </summary>
		protected float ApplyRobotShield(DamageDescription damage, float actualDamage)
		{
			if (!HasRobotShield || RobotShieldCur <= 0f)
				return actualDamage;

			var desc = damage.robot_shield_desc;
			float shieldDamage = desc != null ? desc.damage : actualDamage;
			float passed = desc != null ? actualDamage * Mathf.Clamp01(desc.bleedThrough) : 0f;
			_robotShieldDistortion = desc != null && desc.distortion > 0f
				? Mathf.Min(desc.distortion / 100f, Env.play.playConsts.robotShieldMaxDistortion) : 0f;
			float before = RobotShieldCur;
			RobotShieldCur = Mathf.Max(0f, RobotShieldCur - shieldDamage);
			_robotShieldLastHitTime = Time.time;
			if (receiveShieldDamageEvent != null && before != RobotShieldCur)
				receiveShieldDamageEvent(RobotShieldCur - before);
			return passed;
		}

		public virtual DamageResult ReceiveDamage(IWeapon weapon, DamageDescription damage, Hitable hitable = null)
		{
			if (ignoreDamage || isDestructed || IsInvulnerable())
				return DamageResult.Ignored;

			var projectile = damage as ProjectileDamageDescription;
			if (projectile != null)
				lastHitPoint = projectile.ImpactPosition;
			else
				lastHitPoint = hitable != null ? hitable.transform.position : transform.position;

			float actualDamage = GetActualDamage(damage);
			actualDamage = ApplyRobotShield(damage, actualDamage);
			actualDamage = ApplyShield(actualDamage);

			DamageResult result;
			if (actualDamage < float.Epsilon && !damage.stun)
			{
				lastDeltaHP = 0f;
				result = DamageResult.Ignored;
			}
			else
			{
				actualDamage = Mathf.Max(0f, actualDamage);
				lastDeltaHP = Mathf.Min(hp, actualDamage);
				hp -= actualDamage;
				result = DamageResult.Damaged;
				if (hp <= 0f)
				{
					hp = 0f;
					result = DamageResult.Destructed;
				}
			}

			if (result != DamageResult.Ignored)
				CallReceiveDamageEvent(weapon, damage, hitable);
			if (result == DamageResult.Destructed)
				Die(weapon, damage, hitable);
			return result;
		}

		/// <summary>
		/// Damage that nothing stops: no shield, no invulnerability.
		/// </summary>
		public void ReceiveUnavoidableDamage(float damage)
		{
			if (isDestructed)
				return;
			lastDeltaHP = Mathf.Min(hp, damage);
			hp -= damage;
			if (hp <= 0f)
			{
				hp = 0f;
				Die(null, null);
			}
		}

		public virtual void Heal(float amount)
		{
			if (isDestructed)
				return;
			hp = Mathf.Min(hp + amount, maxHP);
		}

		protected void CallReceiveDamageEvent(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			if (receiveDamageEvent != null)
				receiveDamageEvent(this, weapon, damage, hitable);
		}

		public void Die(IWeapon weapon, DamageDescription damage, Hitable hitable = null)
		{
			if (isDestructed)
				return;
			hp = 0f;
			isDestructed = true;
			_deathWeapon = weapon;
			_deathDamage = damage;
			_deathHitable = hitable;
			if (!useDefferedDeath)
				DieApply();
		}

		/// <summary>
		/// Tells the owner that the body is ready to be destructed, with the hit that killed it.
		/// </summary>
		public void DieApply()
		{
			hp = 0f;
			isDestructed = true;
			var owner = GetComponentInParent<IDestructible>();
			if (owner != null)
				owner.ReadyToDestruct(_deathWeapon, _deathDamage, _deathHitable);
		}

		protected virtual void Update()
		{
			if (!HasRobotShield || isDestructed || RobotShieldCur >= RobotShieldMax)
				return;

			if (Time.time - _robotShieldLastHitTime < _robotShieldRecoveryDelay)
				return;

			float speed = _robotShieldRecoveryBaseN * (1f - _robotShieldDistortion * Env.play.playConsts.robotShieldDistortionCoefN);
			float before = RobotShieldCur;
			RobotShieldCur = Mathf.Min(RobotShieldMax, RobotShieldCur + speed * Time.deltaTime);
			if (receiveShieldDamageEvent != null && before != RobotShieldCur)
				receiveShieldDamageEvent(RobotShieldCur - before);
		}
	}
}
