using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's consumable throwables (knife, grenades, LAW rocket): one weapon for each item
	/// type, made on first use from its reference, and the one now in the hand.
	/// </summary>
	public class PlayerUsableWeaponController : MonoBehaviour
	{
		private PlayerUnit _player;
		private ThrowableWeaponSounds _sounds;
		private Dictionary<CountableItemType, ThrowableWeapon> _weapons = new Dictionary<CountableItemType, ThrowableWeapon>();
		private ThrowableWeapon _current;

		public static PlayerUsableWeaponController Create(GameObject parent, PlayerUnit player)
		{
			var controller = parent.AddComponent<PlayerUsableWeaponController>();
			controller._player = player;
			controller._sounds = new ThrowableWeaponSounds();
			controller._sounds.Init();
			return controller;
		}

		public ThrowableWeapon GetCurrentWeapon()
		{
			return _current;
		}

		public float GetCurrentWeaponRange()
		{
			return _current != null ? _current.Range : 0f;
		}

		/// <summary>
		/// The weapon of the item type, made the first time it is asked for.
		/// </summary>
		public ThrowableWeapon GetPlayerWeapon(CountableItemType type)
		{
			ThrowableWeapon weapon;
			if (!_weapons.TryGetValue(type, out weapon))
			{
				weapon = CreateWeapon(type);
				_weapons[type] = weapon;
			}
			return weapon;
		}

		/// <summary>
		/// Takes the item type's throwable out: from the gun when nothing is in the hand, else by
		/// switching from the one held. onComplete runs once it is ready to throw.
		/// </summary>
		public void StartUsing(CountableItemType type, Action onComplete)
		{
			ThrowableWeapon weapon = GetPlayerWeapon(type);
			bool fromAmmoWeapon = _current == null;
			_current = weapon;
			weapon.Prepare(onComplete, fromAmmoWeapon);
		}

		public void Throw(Vector3 direction, Unit target, Action onComplete)
		{
			ThrowableWeapon weapon = _current;
			// The hand is empty after the throw; the next use takes a new one out.
			_current = null;
			weapon.Throw(direction, target, onComplete);
			GameplayController.ConsumeItem(weapon.Id);
		}

		/// <summary>
		/// Puts the held throwable away; with none held onComplete runs at once.
		/// </summary>
		public void HideCurrent(Action onComplete)
		{
			if (_current == null)
			{
				if (onComplete != null)
					onComplete();
				return;
			}
			ThrowableWeapon weapon = _current;
			_current = null;
			weapon.Hide(onComplete);
		}

		/// <summary>
		/// Back to the gun's targeting: no throwable is held any more.
		/// </summary>
		public void SwitchToDefaultTargeting()
		{
			_current = null;
		}

		private ThrowableWeapon CreateWeapon(CountableItemType type)
		{
			InternedString id = (InternedString)CountableItem.id(type);
			switch (type)
			{
			case CountableItemType.knife:
				var knife = gameObject.AddComponent<KnifeWeapon>();
				knife.Init(Env.play.reference.Get<KnifeWeaponRef>(id), _player, _sounds);
				return knife;
			case CountableItemType.law_rocket:
				var rocket = gameObject.AddComponent<LawRocketWeapon>();
				rocket.Init(Env.play.reference.Get<LawRocketWeaponRef>(id), _player, _sounds);
				return rocket;
			case CountableItemType.sticky_grenade:
				var sticky = gameObject.AddComponent<StickyGrenadeWeapon>();
				sticky.Init(Env.play.reference.Get<StickyGrenadeWeaponRef>(id), _player, _sounds);
				return sticky;
			default:
				var grenade = gameObject.AddComponent<GrenadeWeapon>();
				grenade.Init(Env.play.reference.Get<GrenadeWeaponRef>(id), _player, _sounds);
				return grenade;
			}
		}
	}
}
