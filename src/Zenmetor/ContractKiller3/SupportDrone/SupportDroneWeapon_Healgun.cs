/*
 * Heal beam for a support drone. A shot spawns the heal ray effect. When that effect calls back, a
 * heal effect is attached to the target, the target is healed by the current heal value, and a
 * health-changed message is sent. Init takes the heal value from the level's damage field and
 * gives unlimited ammo. ApplyBonusEffect rescales the heal value.
 */
using UnityEngine;

using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	public class SupportDroneWeapon_Healgun : SupportDroneWeapon
	{
		public GameObject HealRayEffect;
		public GameObject PlayerHealEffect;

		private float _healValue;

		public override void Init(Zenmetor.ContractKiller3.Model.SupportDroneWeaponRef weapon, Zenmetor.ContractKiller3.Model.SupportDroneWeaponLevelRef lvl)
		{
			base.Init(weapon, lvl);

			this.reloadTime = 0;
			this.dispersion = 0f;
			this._healValue = lvl.damage;
			this.silenced = false;

			this.playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;

			this._ammoProvider = new AmmoDurableProvider(int.MaxValue, false); // no limit of ammo
		}

		public void OnViewChangeStarted(ViewType viewType)
		{
		}

		public override void MakeShotToUnit(Unit target, float damageMultiplier = 1f)
		{
			//spawn effect for target unit
			//effect will be response for applying heal
			DronePlayerEffect effect = (UnityEngine.GameObject.Instantiate(HealRayEffect) as GameObject).GetComponent<DronePlayerEffect>();
			effect.Setup(-transform.up, target, () =>
			{
				//healing
				GameObject healFx = (UnityEngine.GameObject.Instantiate(PlayerHealEffect) as GameObject);
				if (target is PlayerUnit)
				{
					// For the player unit, the heal effect is parented to the protagonist's weapon
					// transform rather than to the unit's own transform.
					Utils.PlaceUnder(healFx, GameplayController.PlayerController.Protagonist.weaponBehaviour.weapon.transform);
				}
				else
				{
					Utils.PlaceUnder(healFx, target.transform);
				}
				healFx.transform.localPosition = Vector3.zero;
				// Healing happens only when the effect invokes this callback, not during
				// MakeShotToUnit; the closure captures target.
				target.destructible.Heal(_healValue);
				GameMessenger.Get<MessageUnitHealthChanged>().Send(target);
			});
			effect.transform.position = transform.position;

			if (CanPlayMuzzleEffect() && muzzleEffect != null)
			{
				muzzleEffect.Play(visualPosition, transform.forward, _muzzleEffectAlpha);
			}

			// The base call resets the shot timer and ends the initial cooldown.
			base.MakeShotToUnit(target, damageMultiplier);
		}

		public float GetHealValue { get { return _healValue; } }

		public override void ApplyBonusEffect(float effect)
		{
			// Example: level damage 40 with effect 0.25 gives 40 * 1.25 = 50. The value is always
			// computed from the level value, so repeated bonuses replace each other instead of
			// stacking.
			_healValue = _lvlRef.damage * (1 + effect);
		}
	}
}
