using UnityEngine;

using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3.SupportDrone
{
	/// <summary>
	/// Reuses the player minigun's firing and barrel spin, then damages the player directly on
	/// every shot.
	/// </summary>
	public class SupportDroneWeapon_Minigun_Enemy : SupportDroneWeapon_Minigun_Player
	{
		private float _enemyDamage;

		private PlayerUnit _player;

		public override void Init(Zenmetor.ContractKiller3.Model.SupportDroneWeaponRef weapon, Zenmetor.ContractKiller3.Model.SupportDroneWeaponLevelRef lvl)
		{
			base.Init(weapon, lvl);

			dispersion = 0f;
			_enemyDamage = lvl.damage;
		}

		public override void MakeShotToTarget(Vector3 target, float damageMultiplier = 1f)
		{
			// The base call fires the shot; its bullets are only visual, and the damage comes from
			// the direct ReceiveDamage call below, whether or not a bullet hits.
			base.MakeShotToTarget(target, damageMultiplier);

			// The protagonist is looked up once and cached for later shots.
			if (_player == null)
			{
				_player = GameplayController.PlayerController.Protagonist;
			}

			_player.destructible.ReceiveDamage(this, new DamageDescription(_enemyDamage, 1, 1, 1, false, false, null), null);
		}

		public override void ApplyBonusEffect(float effect)
		{
			base.ApplyBonusEffect(effect);
			// The base call rebuilds _damage, and _enemyDamage needs the same scaling because it
			// is what actually hurts the player.
			_enemyDamage = _lvlRef.damage * (1 + effect);
		}
	}
}
