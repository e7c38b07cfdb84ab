/*
 * Read-only view of a player profile: equipped weapons and their power, base upgrades and sets,
 * skin, ban flag, support drone data, contribution experience, trap levels and robots.
 */
using Zenmetor.ContractKiller3.Game.Server;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public interface IUserProfileData
	{
		IEnumerable<string> GetEquippedWeaponsIds();

		long GetEquippedWeaponPower(string equippedWeaponId);

		long GetEquippedWeaponEvolvePower(string equippedWeaponId);

		bool IsEquippedWeaponEvolved(string equippedWeaponId);

		UpgradesData GetBaseUpgrades();

		string GetBaseUnitSetId();

		string GetBaseRoomSetId();

		string GetEquippedBodySkinId();

		bool GetBan();

		SupportDroneData64 GetDroneData();

		IEnumerable<SupportDroneWeaponData64> GetDroneEquippedWeapons();

		long GetPersonalContributionExp();

		int GetTrapLevel(string trapId);

		/// <summary>
		/// Robots are returned as a dictionary from string key to int.
		/// </summary>
		Dictionary<string, int> GetRobots();
	}
}
