using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
	public class OpponentStats
	{
		/// <summary>
		/// Stats of a player or opponent used in fight messages.
		/// </summary>
		public string id;                       // way to identify opponent in each message wich we do
		public string name;
		public int level;
        public int victoryPoints;
		public string opponentSkin;
		public SupportDroneData64 supportDrone;
		public List<SupportDroneWeaponData64> equippedSupportDroneWeapons;
		public List<String> weapons;            // For player is list of weapons of player set In pvp mode for enemy is list of all weapons
        public UpgradesData weaponUpgrades;     // For enemy sets
	}
}
