/*
 * Holds cheat requests as plain fields. Currency, countable items, traps, robots and craft parts
 * are given as ItemCount pairs of id and amount. Experience, PvP win points, action points and
 * drone level are set through numeric fields, and purchases, missions and weapons are named by id
 * strings. Clearing, resetting and deleting are requested through boolean flags.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cheat
	{
		public ItemCount addCurrency; // {"coin|caps", X}
		public float addTCSupply; 
		public int addExp;
		public int setPvpWinPoints;
		public int setAP; // action points
		public string purchaseIAP;
		public ItemCount addCountableItem;
		public ItemCount addTraps;
		public ItemCount addRobot;
		public string finishMission;

		public bool prepareDroneTutorial;
		public string addSupportDroneWeapon;
		public ItemCount addCraftPart;
		public int setSupportDroneLevel;
		public bool unequipAllSupportDroneWeapons;
		public string watchdogRemovedIds;
		public bool levelUpBase;
		public bool upgradeEquippedDroneWeapons;
		public string upgradeWeaponToEvolute;

		public bool clearEnergy;
		public bool clearCurrency;
		public bool deleteSave;
		public bool resetSupportDrone;
		public bool resetFacebook;
		public bool resetTraps;
		public bool resetRobots;
		public bool resetFullEnergyCVAViewed;
		public bool resetContributionDailyLimit;
		public bool resetLeaveTime;
		public bool resetConsumables;
		public bool resetUpgrades;

		/// <summary>
		/// Random is pinned to 0, so a StreakRange left at its default value is Random.
		/// </summary>
		public enum StreakRange
		{
			Random = 0,
			Short,
			Long
		}

		/// <summary>
		/// Pairs an item id with a 64-bit count. The constructor sets both fields, while
		/// default(ItemCount) has a null item and a count of 0.
		/// </summary>
		public struct ItemCount
		{
			public ItemCount(string item, long count)
			{
				this.item = item;
				this.count = count;
			}

			public string item;
			public long count;
		}
	}

}
