/*
 * Answers profile questions about another player from one stats response, which it holds for its
 * whole life. A missing list or dictionary becomes an empty result or zero. Weapon values are
 * looked up by the weapon's position among the equipped ids. The drone entries are split into the
 * drone itself and its weapons, depending on which reference table knows each id.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Another player's profile as the server's player stats give it. The weapon powers stand in
	/// the order of the equipped weapon ids; the support drone data holds the xp of the drone and
	/// of its equipped weapons by their ids.
	/// </summary>
	public class RemoteUserProfileData : IUserProfileData
	{
		private readonly Cmd_getPlayerStats.Response _stats;

		public RemoteUserProfileData(Cmd_getPlayerStats.Response stats)
		{
			_stats = stats;
		}

		public IEnumerable<string> GetEquippedWeaponsIds()
		{
			return _stats.equippedWeaponIds ?? new List<string>();
		}

		public long GetEquippedWeaponPower(string equippedWeaponId)
		{
			return ValueOfWeapon(_stats.weaponPowers, equippedWeaponId);
		}

		public long GetEquippedWeaponEvolvePower(string equippedWeaponId)
		{
			return ValueOfWeapon(_stats.weaponTechPowers, equippedWeaponId);
		}

		public bool IsEquippedWeaponEvolved(string equippedWeaponId)
		{
			// Evolved is derived from the tech power: anything above zero counts. A weapon that is
			// not equipped therefore reads as not evolved.
			return GetEquippedWeaponEvolvePower(equippedWeaponId) > 0;
		}

		public UpgradesData GetBaseUpgrades()
		{
			return _stats.baseUpgrades;
		}

		public string GetBaseUnitSetId()
		{
			return _stats.equippedBaseUnitSet;
		}

		public string GetBaseRoomSetId()
		{
			return _stats.baseRoomSet;
		}

		public string GetEquippedBodySkinId()
		{
			return _stats.equippedBody;
		}

		public bool GetBan()
		{
			return _stats.banned;
		}

		public SupportDroneData64 GetDroneData()
		{
			// The first entry whose id is a known drone reference wins. With none, an empty drone
			// data is returned rather than null.
			foreach (var entry in DroneEntries())
			{
				if (Env.play.reference.Find<SupportDroneRef>(entry.Key) != null)
				{
					return new SupportDroneData64(entry.Key) { Xp = entry.Value };
				}
			}
			return new SupportDroneData64();
		}

		public IEnumerable<SupportDroneWeaponData64> GetDroneEquippedWeapons()
		{
			return DroneEntries()
				.Where(entry => Env.play.reference.Find<SupportDroneWeaponRef>(entry.Key) != null)
				.Select(entry => new SupportDroneWeaponData64 { Id = entry.Key, Xp = entry.Value })
				.ToList();
		}

		public long GetPersonalContributionExp()
		{
			return _stats.personalContributionExp;
		}

		public int GetTrapLevel(string trapId)
		{
			int level;
			return _stats.trapLevels != null && _stats.trapLevels.TryGetValue(trapId, out level) ? level : 0;
		}

		public Dictionary<string, int> GetRobots()
		{
			return _stats.robots ?? new Dictionary<string, int>();
		}

		private long ValueOfWeapon(List<long> values, string equippedWeaponId)
		{
			// Example: with equipped ids [a, b] and powers [10, 20], b sits at index 1 and gives
			// 20. An unknown id gives index -1 and so 0, and a powers list shorter than the ids
			// gives 0 for the extra weapons.
			int index = _stats.equippedWeaponIds == null ? -1 : _stats.equippedWeaponIds.IndexOf(equippedWeaponId);
			return values != null && index >= 0 && index < values.Count ? values[index] : 0;
		}

		private IEnumerable<KeyValuePair<string, long>> DroneEntries()
		{
			return _stats.supportDroneData ?? new Dictionary<string, long>();
		}
	}
}
