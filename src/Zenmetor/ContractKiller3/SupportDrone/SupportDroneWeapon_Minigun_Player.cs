/*
 * Player support drone minigun. Init derives the shot interval from the weapon's rpm, sets burst
 * size, a small dispersion and unlimited ammo, and builds the damage from level data. Each shot
 * fires from the firing position toward the target and spins the barrel model for a short time.
 */
using UnityEngine;

using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	public class SupportDroneWeapon_Minigun_Player : SupportDroneWeapon
	{
		public GameObject Barrels;

		float _timeToRotate;

		public override void Init(Zenmetor.ContractKiller3.Model.SupportDroneWeaponRef weapon, Zenmetor.ContractKiller3.Model.SupportDroneWeaponLevelRef lvl)
		{
			base.Init(weapon, lvl);

			shotInterval = Utils.GetShotInterval(weapon.rpm);
			bulletsInBurst = weapon.bullets_per_burst;
			reloadTime = 0f;
			dispersion = 0.01f;
			silenced = false;

			playHitEffectProbability = Env.qualitySettings.Quality.currentQuality.envHitEffectPlayProbability;

			_damage = new DamageDescription(lvl.damage, 1, 1, 1, false, false, null);
			_ammoProvider = new AmmoDurableProvider(int.MaxValue, false); // no limit of ammo
		}

		public override void MakeShotToTarget(Vector3 target, float damageMultiplier = 1f)
		{
			// Each shot restarts the spin timer. Update turns the barrels 720 degrees per second
			// about their local up axis until the timer runs out, so a single shot spins them
			// about 360 degrees.
			_timeToRotate = 0.5f;

			base.MakeShotToTarget(target, damageMultiplier);
			// The offset from the firing position is passed as the shot direction.
			MakeShot(target - firingPosition, damageMultiplier);
		}

		public override float GetMinTargetingAngleCos()
		{
			// A far narrower bound than the base weapon's -1.
			return 0.999f;
		}


		protected override void Update ()
		{
			base.Update ();

			if (_timeToRotate > 0)
			{
				Barrels.transform.rotation *= Quaternion.AngleAxis (720 * Time.deltaTime, Vector3.up);
				// The clamp stops the timer at zero instead of letting it go negative.
				_timeToRotate = Mathf.Clamp (_timeToRotate - Time.deltaTime, 0, _timeToRotate);
			}
		}


		public override void ApplyBonusEffect(float effect)
		{
			// The damage is rebuilt from level damage, so bonuses replace each other instead of
			// stacking.
			_damage = new DamageDescription(_lvlRef.damage * (1 + effect), 1, 1, 1, false, false, null);
		}
	}
}
