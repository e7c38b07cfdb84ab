using System.Collections.Generic;
using Zenmetor.StringInterning;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's weapons as descriptors, by weapon id, each with the upgrades the game state
	/// holds for it; an upgrade bought later is added to its weapon as the purchase announces it.
	/// </summary>
	public class Player : MessageWeaponUpgradeBought.ISubscriber
	{
		private readonly Dictionary<InternedString, PlayerWeaponDescriptor> _weapons = new Dictionary<InternedString, PlayerWeaponDescriptor>();
		private GameState _gameState;

		public void Init(IReference reference, GameState gameState)
		{
			_gameState = gameState;
			GameMessenger.Get<MessageWeaponUpgradeBought>().Subscribe(this);
			foreach (string weaponId in gameState.Inventory.GetAllWeapons())
			{
				AddWeapon(reference, reference.Get<WeaponRef>((InternedString)weaponId));
			}
		}

		public void AddWeapon(IReference reference, WeaponRef weaponRef)
		{
			List<WeaponUpgradeRef> upgrades = _gameState != null
				? InventoryUtils.GetUpgradesRef<WeaponUpgradeRef>(reference, _gameState.Inventory.GetUpgrades(weaponRef.id))
				: new List<WeaponUpgradeRef>();
			_weapons[weaponRef.id] = new PlayerWeaponDescriptor(weaponRef.id, upgrades);
		}

		/// <summary>
		/// Null for a weapon the player does not have.
		/// </summary>
		public PlayerWeaponDescriptor GetWeapon(InternedString id)
		{
			PlayerWeaponDescriptor weapon;
			return _weapons.TryGetValue(id, out weapon) ? weapon : null;
		}

		public void OnWeaponUpgradeBought(PlayerWeaponRef weaponRef, WeaponUpgradeRef upRef)
		{
			PlayerWeaponDescriptor weapon = GetWeapon(weaponRef.id);
			if (weapon != null)
			{
				weapon.AddUpgrade(upRef);
			}
		}

		public void ClearWeapons()
		{
			foreach (var weapon in _weapons.Values)
			{
				weapon.Release();
			}
			_weapons.Clear();
		}

		public void Restart()
		{
			ClearWeapons();
			GameMessenger.Get<MessageWeaponUpgradeBought>().Unsubscribe(this);
			_gameState = null;
		}
	}
}
