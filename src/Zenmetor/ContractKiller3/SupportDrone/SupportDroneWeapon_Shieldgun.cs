/*
 * Shield beam for a support drone. A shot spawns the shield effect at the weapon. When that effect
 * calls back, the target's shield is set to the current shield value. The weapon deals no damage,
 * so Init clears _damage. The shield value starts at the level's damage field, and
 * ApplyBonusEffect rescales it from that field.
 */
using UnityEngine;

using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	public class SupportDroneWeapon_Shieldgun : SupportDroneWeapon
	{
		public GameObject ShieldEffect;
		private float _shieldEffect;

		public override void Init(Zenmetor.ContractKiller3.Model.SupportDroneWeaponRef weapon, Zenmetor.ContractKiller3.Model.SupportDroneWeaponLevelRef lvl)
		{
			base.Init(weapon, lvl);

			this.silenced = false;

			this.playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;

			this._damage = null;
			this._ammoProvider = new AmmoDurableProvider(int.MaxValue, false); // no limit of ammo

			_shieldEffect = lvl.damage;
		}

		public override void MakeShotToUnit(Unit target, float damageMultiplier = 1f)
		{
			DronePlayerEffect effect = (UnityEngine.GameObject.Instantiate(ShieldEffect) as GameObject).GetComponent<DronePlayerEffect>();
			effect.transform.position = transform.position;
			effect.Setup(-transform.up, target, () =>
			{
				// The shield is assigned, not added, so repeated hits reset it to the same value
				// instead of stacking.
				target.destructible.Shield = _shieldEffect;
			});

			if (CanPlayMuzzleEffect() && muzzleEffect != null)
			{
				muzzleEffect.Play(visualPosition, transform.forward, _muzzleEffectAlpha);
			}

			// The base call resets the shot timer and ends the initial cooldown.
			base.MakeShotToUnit(target, damageMultiplier);
		}

		public override void ApplyBonusEffect(float effect)
		{
			// Example: a level value of 100 with effect 0.2 gives 120; the value is computed from
			// the level value each time.
			_shieldEffect = _lvlRef.damage * (1 + effect);
		}
	}
}
