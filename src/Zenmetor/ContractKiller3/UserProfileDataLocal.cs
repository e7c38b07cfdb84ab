/*
 * Answers the same profile questions for the local player, reading the live game state on every
 * call so results follow any change since the last call. Weapon powers come from the weapon
 * references, and robots are listed by id with their level.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The local player's profile, read from the game state as it is now.
	/// </summary>
	public class UserProfileDataLocal : IUserProfileData
	{
		/// <summary>
		/// Read through on each use, so no inventory is held between calls.
		/// </summary>
		private static InventoryData Inventory
		{
			get { return Env.play.rules.gameState.Inventory; }
		}

		public IEnumerable<string> GetEquippedWeaponsIds()
		{
			return Inventory.GetEquippedWeaponIds();
		}

		public long GetEquippedWeaponPower(string equippedWeaponId)
		{
			return Env.play.GetPower(Env.play.reference.Get<PlayerWeaponRef>(equippedWeaponId));
		}

		public long GetEquippedWeaponEvolvePower(string equippedWeaponId)
		{
			return Env.play.GetEvolvePower(Env.play.reference.Get<PlayerWeaponRef>(equippedWeaponId));
		}

		public bool IsEquippedWeaponEvolved(string equippedWeaponId)
		{
			return Env.play.rules.IsWeaponEvolved(equippedWeaponId);
		}

		public UpgradesData GetBaseUpgrades()
		{
			return Inventory.GetBaseUpgrades();
		}

		public string GetBaseUnitSetId()
		{
			return Inventory.GetEquippedBaseUnitSet();
		}

		public string GetBaseRoomSetId()
		{
			return Inventory.GetBaseRoomSet();
		}

		public string GetEquippedBodySkinId()
		{
			return Inventory.GetEquippedBodySkin();
		}

		/// <summary>
		/// A banned player does not get this far.
		/// </summary>
		public bool GetBan()
		{
			return false;
		}

		public SupportDroneData64 GetDroneData()
		{
			return Inventory.GetSupportDrone();
		}

		public IEnumerable<SupportDroneWeaponData64> GetDroneEquippedWeapons()
		{
			return Env.play.rules.GetEquippedSupportDroneWeaponsData();
		}

		public long GetPersonalContributionExp()
		{
			return Env.play.rules.GetPersonalRules().GetContributionXP();
		}

		public int GetTrapLevel(string trapId)
		{
			return Env.play.GetTrapLevel(trapId);
		}

		public Dictionary<string, int> GetRobots()
		{
			// A new dictionary is built on each call, mapping each robot id in the inventory to
			// its level. A duplicate id would make ToDictionary throw.
			return Inventory.GetRobotIdsInInventory().ToDictionary(id => id, id => Inventory.GetRobotLevel(id));
		}
	}
}
