/*
 * Abstract sentry gun weapon on AmmoWeapon. Subclasses supply setup and two kinds of shot, and
 * ModifyDamage scales damage from the first value it sees.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public abstract class SentryGunWeapon_Base : AmmoWeapon
	{
		/// <summary>
		/// -1 means the base is not yet captured. With a base of 10, factor 2 gives 20, and a later
		/// factor 3 gives 30, not 60.
		/// </summary>
		protected float _baseDamage = -1;

		public void ModifyDamage(float factor)
		{
			if (_baseDamage < 0)
			{
				_baseDamage = _damage.damage;
			}
			_damage.damage = _baseDamage * factor;
		}

		public abstract void Init(SentryGunRef sentryGunRef, SentryGunTemplateRef sgTemplateRef, SentryGun.SentryGunInitialData initialData);
		public abstract void MakeForwardShot(float damageMultiplier);
		public abstract void MakeShotToTarget(Vector3 target, float damageMultiplier);
	}
}
