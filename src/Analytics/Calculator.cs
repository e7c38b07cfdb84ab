/*
 * Collects the values that analytics events report. It keeps running counters, last-seen ids and
 * small lists in Unity PlayerPrefs under fixed string keys, so they survive restarts, and it reads
 * live game, inventory, clan and currency state through Env. Much of that state is cumulative, so
 * call order matters. ResetSessionParameters clears the session counters at session start,
 * OnGameplayStarted records the mission and zeroes the mission counters before gameplay events
 * increment them, and StartClanWar and FinishClanWar bracket a clan war's stored fields. Getters
 * then read those keys back, often choosing between the stored special-mission values and a
 * mission reference, and format them into compact dotted or bracketed strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3;
using zenmetor.Telbeto;
using Zenmetor.Crittercism;
using Zenmetor.StringInterning;

namespace Analytics
{
	/// <summary>
	/// All members are static. Persistent state lives only in PlayerPrefs under the key constants
	/// below. The static fields hold in-process data that is rebuilt or cleared at session or
	/// mission start.
	/// </summary>
	public static class Calculator
	{
		/// <summary>
		/// Holds 0 when the next invasion is free, -1 when no invasion is active, and otherwise the
		/// number of PVP wins still needed for a free one. RememberVictoriesBeforeFreeInvasion
		/// writes it, and OnGameplayStarted reads it into the invasion special-mission id.
		/// </summary>
		private const string VICTORIES_BEFORE_FREE_INVASION = "victories_before_free_invasion";
		
		private const string LAST_PLAYED_MISSION = "last_played_mission";
		private const string LAST_PLAYED_PVE_MISSION = "last_played_pve_mission";
		/// <summary>
		/// An empty stored type marks the last mission as ordinary. IsSpecialMission tests exactly
		/// that, and many getters use it to choose between these stored keys and a mission
		/// reference.
		/// </summary>
		private const string LAST_PLAYED_SPECIAL_MISSION_TYPE = "last_played_special_mission_type";
		private const string LAST_PLAYED_SPECIAL_MISSION_ID = "last_played_special_mission_id";
		private const string LAST_PLAYED_MISSION_IS_CHALLENGE = "last_played_mission_is_challenge";
		/// <summary>
		/// Holds the name of an ObjectiveResult member. FailReason, GetLmout and
		/// IsLastMissionSuccess parse it back with Enum.Parse.
		/// </summary>
		private const string LAST_PLAYED_MISSION_RESULT = "last_played_mission_result";
		
		private const string PVP_REVENGE = "pvp_revenge";
		
		private const string OPPONENT_BASE_POWER = "opponent_base_power";
		private const string OPPONENT_VICTORY_POINTS = "opponent_victory_points";
		private const string PLAYER_REWARD_VICTORY_POINTS = "player_reward_victory_points";
		private const string PLAYER_REWARD_ASSASSIN_POINTS = "player_reward_assassin_points";
		
		/// <summary>
		/// Counts base upgrades added since the last session reset. BaseDefenseUpgradesPerSession
		/// formats it.
		/// </summary>
		private const string BASE_UPGRADES_PER_SESSION_WILL_BE_FINISH = "base_upgrades_per_session__will_be_finish";
		private const string BASE_UPGRADES_PER_SESSION_BEGINNING = "base_upgrades_per_session_beginning";
		private const string BASE_UPGRADES_PER_SESSION_END = "base_upgrades_per_session_end";
		private const string BASE_UPGRADES_PER_SESSION_FULL = "base_upgrades_per_session_full";
		/// <summary>
		/// Per-currency keys are made by appending a currency id to this prefix or the WU one, so
		/// each currency has its own integer counter.
		/// </summary>
		private const string BASE_SPENT_PER_SESSION_PREFIX = "base_spent_per_session_";
		
		private const string WU_UPGRADES_PER_SESSION_BEGINNING = "wu_upgrades_per_session_beginning";
		private const string WU_UPGRADES_PER_SESSION_END = "wu_upgrades_per_session_end";
		private const string WU_UPGRADES_PER_SESSION_FULL = "wu_upgrades_per_session_full";
		private const string WU_SPENT_PER_SESSION_PREFIX = "wu_spent_per_session_";
		
		private const string ARMOR_DAMAGED_IN_MISSION = "armor_damaged_in_mission";
		private const string PLAYER_HEALTH_ON_MISSION_START = "player_health_on_mission_start";
		
		private const string PLAYER_HEALTH_IN_MISSION = "player_health_in_mission";
		/// <summary>
		/// Integer accumulator for health lost in the current room. PlayerFinishRoom appends it to
		/// the per-room string and sets it back to zero.
		/// </summary>
		private const string PLAYER_HEALTH_DECREASE_IN_ROOM = "player_health _decrease_in_room";
		/// <summary>
		/// Dot-separated list of three-digit health losses, one entry per finished room, rebuilt
		/// from empty at each mission start.
		/// </summary>
		private const string PLAYER_HEALTH_BY_ROOMS_IN_MISSION = "player_health_by_rooms_in_mission";
		
		private const string KNIFES_USED_IN_MISSION = "knifes_used_in_mission";
		private const string EMP_USED_IN_MISSION = "emp_used_in_mission";
		private const string FRAG_USED_IN_MISSION = "frag_used_in_mission";
		private const string STICKY_USED_IN_MISSION = "sticky_used_in_mission";
		private const string MEDKITS_USED_IN_MISSION = "medkits_used_in_mission";
		private const string LAW_ROCKETS_USED_IN_MISSION = "law_rockets_used_in_mission";
		
		private const string NAVIGATION_FROM_SCREEN = "navigation_from_screen";
		private const string NAVIGATION_TO_SCREEN = "navigation_to_screen";
		
		/// <summary>
		/// This key and the next hold parallel comma-separated lists: the Nth partner belongs to
		/// the Nth guid. GetWatchedVideoPartners pairs them by index.
		/// </summary>
		private const string AD_VIDEO_WATCHED_PARTNERS = "ad_video_watched_partners";
		private const string AD_VIDEO_WATCHED_GUIDS = "ad_video_watched_guids";
		
		private const string MBOX_TYPE = "mbox_type"; //shows what is inside the last opened mbox to analytics
		private const string MBOX_REWARD_CONTENT = "mbox_reward_content"; //what item is inside
		/// <summary>
		/// In-memory copy of the persisted read-mail list. ResetSessionParameters rebuilds it from
		/// the persisted list, and RegisterMail appends to both.
		/// </summary>
		private static List<string> _readedMessages = new List<string>();
		private const string READED_MAIL_LIST = "mail_readed_list";
		
		private const string WUS_USGUID = "wus_usguid";
		
		private const string SPEED_UPGRADE_PREF = "speed_upgrade_pref";
		
		private const string VIP_EVENT_TARGET_REWARD = "vip_event_target_reward";
		private const string VIP_EVENT_LAST_REWARD_LEVEL = "vip_event_last_reward_level";
		private const string VIP_EVENT_INITIAL_REWARD = "vip_event_initial_reward";
		private const string VIP_EVENT_CURRENT_REWARD = "vip_event_current_reward";
		private const string VIP_EVENT_PARTICIPATED = "vip_event_participated";
		private const string VIP_EVENT_COMPLETED = "vip_event_completed";
		private const string VIP_EVENT_ONBOARD_COMPLETED = "vip_event_onboard_completed";
		private const string VIP_EVENT_MAX_LEVEL = "vip_event_max_level";
		private const string VIP_EVENT_PREV_MAX_LEVEL = "vip_event_prev_max_level";
		private const string VIP_EVENT_MAX_AWARD = "vip_event_max_award";
		private const string VIP_EVENT_PREV_MAX_AWARD = "vip_event_prev_max_award";
		private const string VIP_EVENT_NAME = "vip_event_name";
		private const string GLOBAL_EVENT_RANK = "global_event_rank";
		private const string CLAN_EVENT_RANK = "clan_event_rank";
		private const string BRACKET_EVENT_RANK = "bracket_event_rank";
		
        private const string CLAN_WAR_ID = "analytic_clan_war_started_id";
        private const string CLAN_WAR_OPP_CLAN_ID = "analytic_clan_war_opp_clan_id";
        private const string CLAN_WAR_OPP_CLAN_NAME = "analytic_clan_war_opp_clan_name";
        private const string CLAN_WAR_OPP_MAP_ID = "analytic_clan_war_opp_map_id";
        private const string CLAN_WAR_OPP_LVL = "analytic_clan_war_opp_lvl";
        private const string CLAN_WAR_OPP_EXP = "analytic_clan_war_opp_exp";
        private const string CLAN_WAR_OPP_TROPHIES = "analytic_clan_war_opp_trophies";
        private const string CLAN_WAR_OPP_WWON = "analytic_clan_war_opp_wwon";
        private const string CLAN_WAR_MY_LAST_FIGHT_COORD = "analytic_clan_war_my_last_fight_coord";
        private const string CLAN_WAR_START_TIME = "analytic_clan_war_start_time";
        private const string CLAN_WAR_END_TIME = "analytic_clan_war_end_time";
        private const string CLAN_WAR_LEAGUE = "analytic_clan_war_league";
        private const string MY_CLAN_ID_ON_WAR = "analytic_my_clan_id_on_war";
        /// <summary>
        /// The three counters below work together. TTL counts wars started while in the remembered
        /// clan. LAST_KNOWN mirrors the clan's played-war count as last seen. CONS counts
        /// consecutive wars and drops back to zero when that count jumps.
        /// </summary>
        private const string MY_PLAYED_TTL_CLAN_WARS_COUNT = "analytic_my_played_ttl_clan_wars_count";
        private const string LAST_KNOWN_PLAYED_CLAN_WARS_COUNT = "analytic_last_known_played_clan_wars_count";
        private const string MY_PLAYED_CONS_CLAN_WARS_COUNT = "analytic_my_played_cons_clan_wars_count";
        private const string CLAN_TROPHIES_IN_SEASON = "analytic_clan_trophies_in_season";
        private const string MY_LAST_KNOWN_CLAN_ID = "analytic_my_last_known_clan_id";
        private const string TURNS_IN_CURRENT_CLAN_WAR = "analytic_turn_in_current_clan_war";
        private const string CLAN_WAR_OPP_TTL_BR = "analytic_clan_war_opp_ttl_br";
        private const string CLAN_WAR_OPP_PLC_BR = "analytic_clan_war_opp_plc_br";
        private const string CLAN_WAR_MY_LAST_FIGHT_OPP_TRAPS = "analytic_clan_war_my_last_fight_opp_traps";
        private const string CLAN_WAR_MY_LAST_FIGHT_CELL_BRIDGES = "analytic_clan_war_my_last_fight_cell_bridges";

		public struct ADContext 
		{
			public string ad_type;
			public string campaign_id;
			public string conversion_award;
			public string conversion_revenue;
			public string freq_cap;
			public string ad_guid;
		}
		
		public enum FindOpponentFailReason
		{
			BLOCKED,
			ONLINE,
			NOT_FOUND,
			NO_ENERGY,
			NOT_ENOUGH_MONEY,
			LOCKED
		}
		
		#region shared session parameters

		/// <summary>
		/// Zeroes the session-scoped upgrade and spending counters and clears the navigation and
		/// WUS keys. It then reloads the in-memory read-mail list from its persisted form. It must
		/// run before the session's upgrade and purchase calls, or their counts would carry over
		/// from the previous session.
		/// </summary>
		public static void ResetSessionParameters()
		{
			ResetPlayerRefValue(BASE_UPGRADES_PER_SESSION_BEGINNING);
			ResetPlayerRefValue(BASE_UPGRADES_PER_SESSION_END);
			ResetPlayerRefValue(BASE_UPGRADES_PER_SESSION_FULL);
			
			ResetPlayerRefValue(WU_UPGRADES_PER_SESSION_BEGINNING);
			ResetPlayerRefValue(WU_UPGRADES_PER_SESSION_END);
			ResetPlayerRefValue(WU_UPGRADES_PER_SESSION_FULL);
			
			// Spending keys are zeroed for every currency, not only tracked ones, so any key
			// GetCurrencyValuesWithPrefix later reads starts from zero.
			foreach(var currency in Env.play.reference.GetAll<CurrencyRef>())
			{
				ResetPlayerRefValue(string.Format("{0}{1}", BASE_SPENT_PER_SESSION_PREFIX, currency.id));
				ResetPlayerRefValue(string.Format("{0}{1}", WU_SPENT_PER_SESSION_PREFIX, currency.id));
			}
			
			SetStringPlayerRefValue(NAVIGATION_FROM_SCREEN, string.Empty);
			SetStringPlayerRefValue(NAVIGATION_TO_SCREEN, string.Empty);
			SetStringPlayerRefValue(WUS_USGUID, string.Empty);			
			
			_readedMessages = new List<string>();
			
			// The persisted list is a comma-joined string, and empty pieces are skipped. An empty
			// string splits into one empty element, which leaves the list empty, and "a,,b" yields
			// a and b.
			string[] messages = GetStringPlayerRefValue(READED_MAIL_LIST).Split(",".ToCharArray());
			for (int i = 0; i < messages.Length; ++i)
			{
				if (!string.IsNullOrEmpty(messages[i]))
					_readedMessages.Add(messages[i]);
			}
			
			ResetPlayerRefValue(BASE_UPGRADES_PER_SESSION_WILL_BE_FINISH);
		}
		
		#endregion

		#region item parameters
		
		/// <summary>
		/// Counts purchases, not spent amounts. Base upgrades and weapon upgrades each add one to
		/// their per-currency counter. Any other item leaves prefix null and is not counted.
		/// </summary>
		public static void OnItemBought(StoreItemRef storeItem, CurrencyRef currency, long amount)
		{
			EntityRef itemRef = storeItem.item;
			
			string prefix = null;
			
			BaseUpgradeRef baseUpgrade = itemRef as BaseUpgradeRef;
			if (baseUpgrade != null)
				prefix = BASE_SPENT_PER_SESSION_PREFIX;
			
			WeaponUpgradeRef weaponUpgrade = itemRef as WeaponUpgradeRef;
			if (weaponUpgrade != null)
				prefix = WU_SPENT_PER_SESSION_PREFIX;
			
			// The key is prefix plus currency id, the same layout GetPrefKey builds for the
			// readers.
			if (prefix != null)
				IncreasePlayerRefValue(prefix + currency.id);
		}
		
		#endregion
		
		#region base parameters
		
		public static void BeginUpgradeWithTimer(bool isWeapon)
		{
			IncreasePlayerRefValue(isWeapon ? WU_UPGRADES_PER_SESSION_BEGINNING : BASE_UPGRADES_PER_SESSION_BEGINNING);			
		}
		
		/// <summary>
		/// Every call increments the "end" counter, and "full" only when the upgrade also began
		/// this session. Both reset together, so full never exceeds end within a session.
		/// </summary>
		public static void EndUpgradeWithTimer(bool isWeapon, bool onCurrentSession)
		{
			IncreasePlayerRefValue(isWeapon ? WU_UPGRADES_PER_SESSION_END : BASE_UPGRADES_PER_SESSION_END);
			
			if (onCurrentSession)
				IncreasePlayerRefValue(isWeapon ? WU_UPGRADES_PER_SESSION_FULL : BASE_UPGRADES_PER_SESSION_FULL);
		}

		public static void BaseUpgradeWasAdded()
		{
			IncreasePlayerRefValue(BASE_UPGRADES_PER_SESSION_WILL_BE_FINISH);
		}
		
		#endregion
		#region multiplayer parameters
		
		public static void OnPVPStarted()
		{			
			// A long is stored as a string through SetLongValue because PlayerPrefs only stores
			// int, float and string.
			SetLongValue(OPPONENT_BASE_POWER, Zenmetor.ContractKiller3.PrototypeGame.Mission.Power);
		}
		
		public static void SetRevenge(bool revenge)
		{
			// Stored as 1 or 0. GetRevengeStatus reads it back as an integer.
			PlayerPrefs.SetInt(PVP_REVENGE, revenge ? 1 : 0);
		}
		
		public static void SetOpponentVP(int vp)
		{
			PlayerPrefs.SetInt(OPPONENT_VICTORY_POINTS, vp);
		}
		
		/// <summary>
		/// A null reward records zero for both victory points and assassin points.
		/// </summary>
		public static void SetPlayerPVPReward(Zenmetor.ContractKiller3.Game.Server.RewardData reward)
		{
			SetPlayerPVP_VPReward(reward == null ? 0 : reward.VictoryPoints);	
			PlayerPrefs.SetInt(PLAYER_REWARD_ASSASSIN_POINTS, reward == null ? 0 : reward.AP);	
		}
		
		public static void SetPlayerPVP_VPReward(int vp)
		{
			PlayerPrefs.SetInt(PLAYER_REWARD_VICTORY_POINTS, vp);	
		}
		
		/// <summary>
		/// Stores 0 if the current invasion can be played free by any of three rules, the wins
		/// still needed if not, and -1 if no invasion bot is active.
		/// </summary>
		public static void RememberVictoriesBeforeFreeInvasion()
		{
			try
			{
				InvasionBotRef mainDefaultInvasionRef = Env.play.invasion.GetActiveInvasionBotRef();
				
				// The free checks run only when an active invasion bot exists, so a null ref never
				// reaches CanPlayFreeInvasionMission.
				bool canPlayCurrentInvasionForFree = ((mainDefaultInvasionRef != null) &&
					(Env.play.invasion.CanPlayFreeInvasionMission(mainDefaultInvasionRef) ||
					 Env.play.invasion.CanPlayGlobalFreeInvasionMission() ||
					 Env.play.rules.gameState.nextInvasionWillBeFree));
				
				// If it's free -> 0
				if (canPlayCurrentInvasionForFree)
				{
					PlayerPrefs.SetInt(VICTORIES_BEFORE_FREE_INVASION, 0);
				}
				// If no free invasion then remember # of wins
				else if (mainDefaultInvasionRef != null)
				{
					PlayerPrefs.SetInt(VICTORIES_BEFORE_FREE_INVASION,
						Env.play.invasion.GetPVPWinsCountForFreeInvasion(mainDefaultInvasionRef));
				}
				// If no active invasion -> -1
				else
					PlayerPrefs.SetInt(VICTORIES_BEFORE_FREE_INVASION, -1);
			}
			catch (System.Exception e)
			{
				Crittercism.LogHandledException(e);
			}			
		}
		
		#endregion
		#region mission parameters
		
		/// <summary>
		/// Snapshots the mission that is starting and resets every per-mission counter and the
		/// health tracking. Later mission getters read what this writes, so it must run before
		/// gameplay events such as OnCountableConsumed or SetCurrentPlayerHealth.
		/// </summary>
		public static void OnGameplayStarted()
		{
			// With no live mission reference it falls back to the game state's last played id, so
			// the stored mission key is always rewritten.
			string mission = (Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref == null) ? 
				Env.play.rules.gameState.LastPlayedMissionID : Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref.id;
			
			SetStringPlayerRefValue(LAST_PLAYED_MISSION, mission);
			
			if ((Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref != null) && Zenmetor.ContractKiller3.PrototypeGame.Mission.IsPVEMission)
				SetStringPlayerRefValue(LAST_PLAYED_PVE_MISSION, mission);
			
			string specMissionId = string.Empty;
			string specMissionType = string.Empty;
			
			if (Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref != null)
			{
				if (Zenmetor.ContractKiller3.PrototypeGame.Mission.IsInvasionMission)
				{
					// With 3 wins still needed this gives "invader_3". A free invasion gives
					// "invader_0". Default 0 is used if nothing was stored.
					specMissionId = "invader_" + PlayerPrefs.GetInt(VICTORIES_BEFORE_FREE_INVASION, 0);
					specMissionType = "invader";
				}
				else if (Zenmetor.ContractKiller3.PrototypeGame.Mission.IsPVP || Zenmetor.ContractKiller3.PrototypeGame.Mission.IsChallenge
					|| Zenmetor.ContractKiller3.PrototypeGame.Mission.IsInvasionMission)
				{
					// Only the first room wave set is used: room "R" with node set "N" gives
					// "R_N".
					specMissionId = Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref.room_wave_sets[0].Room + "_" +
						Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref.room_wave_sets[0].NodeSet;
						specMissionType = "pvp";
				}
                else if (Zenmetor.ContractKiller3.PrototypeGame.Mission.IsClanWarDuel)
                {
                    // Clan war duels are identified by the defender rank in the walker's current
                    // cell, for example "aw_aw_2".
                    var walker = Env.clan.warRules.GetFieldRules().cellDataWalker;
                    specMissionId = "aw_aw_" + walker.currentCell.defender.rank.ToString();
					specMissionType = "aw";
                }
			}
			
			// Both keys are written on every start. An ordinary mission therefore clears the type,
			// and IsSpecialMission becomes false.
			PlayerPrefs.SetString(LAST_PLAYED_SPECIAL_MISSION_TYPE, specMissionType);
			PlayerPrefs.SetString(LAST_PLAYED_SPECIAL_MISSION_ID, specMissionId);
			
			PlayerPrefs.SetInt(LAST_PLAYED_MISSION_IS_CHALLENGE,
				(Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref != null) && Zenmetor.ContractKiller3.PrototypeGame.Mission.IsChallenge ? 1 : 0);
			
			ResetPlayerRefValue(ARMOR_DAMAGED_IN_MISSION);
			
			ResetPlayerRefValue(KNIFES_USED_IN_MISSION);
			ResetPlayerRefValue(EMP_USED_IN_MISSION);
			ResetPlayerRefValue(FRAG_USED_IN_MISSION);
			ResetPlayerRefValue(STICKY_USED_IN_MISSION);
			ResetPlayerRefValue(MEDKITS_USED_IN_MISSION);
			ResetPlayerRefValue(LAW_ROCKETS_USED_IN_MISSION);
			
			var basePlayerDescriptor = Env.play.GetEquippedBaseDescriptor();
			
			SetStringPlayerRefValue(PLAYER_HEALTH_BY_ROOMS_IN_MISSION, string.Empty);
			// Current health and start health both begin at the equipped base's player health.
			// SetCurrentPlayerHealth then measures drops from the current value.
			PlayerPrefs.SetFloat(PLAYER_HEALTH_IN_MISSION, basePlayerDescriptor.player_health);
			PlayerPrefs.SetInt(PLAYER_HEALTH_DECREASE_IN_ROOM, 0);
			PlayerPrefs.SetFloat(PLAYER_HEALTH_ON_MISSION_START, basePlayerDescriptor.player_health);
			
			// Per-enemy damage totals belong to one mission and start empty each time.
			_damageDonePerEnemyInMission.Clear();
		}

		/// <summary>
		/// Total damage the player took from each enemy in the current mission, keyed by the enemy
		/// string passed in.
		/// </summary>
		private static Dictionary<string, float> _damageDonePerEnemyInMission = new Dictionary<string, float>();
		/// <summary>
		/// Adds to a running total. Hits of 5 and 7.5 from the same enemy leave 12.5 for it.
		/// </summary>
		public static void OnPlayerReceivedDamage(string enemy, float damage)
		{
			if (!_damageDonePerEnemyInMission.ContainsKey(enemy))
				_damageDonePerEnemyInMission.Add(enemy, damage);
			else
				_damageDonePerEnemyInMission[enemy] = _damageDonePerEnemyInMission[enemy] + damage;
		}

		public static void OnArmorDamaged()
		{
			IncreasePlayerRefValue(ARMOR_DAMAGED_IN_MISSION);
		}
		
		/// <summary>
		/// Types not listed in the switch are ignored. Each listed type adds one to its per-mission
		/// counter.
		/// </summary>
		public static void OnCountableConsumed(CountableItemType type)
		{
			switch (type)
			{
			case CountableItemType.knife:
				IncreasePlayerRefValue(KNIFES_USED_IN_MISSION);
				break;
			case CountableItemType.emp_grenade:
				IncreasePlayerRefValue(EMP_USED_IN_MISSION);
				break;
			case CountableItemType.frag_grenade:
				IncreasePlayerRefValue(FRAG_USED_IN_MISSION);
				break;
			case CountableItemType.sticky_grenade:
				IncreasePlayerRefValue(STICKY_USED_IN_MISSION);
				break;
			case CountableItemType.medkit:
				IncreasePlayerRefValue(MEDKITS_USED_IN_MISSION);
				break;
			case CountableItemType.law_rocket:
				IncreasePlayerRefValue(LAW_ROCKETS_USED_IN_MISSION);
				break;
			}
		}
		
		/// <summary>
		/// The result is recorded only when the live mission's id equals the game state's last
		/// played id, or when the last mission was special. Otherwise the earlier stored result is
		/// kept.
		/// </summary>
		public static void OnObjectiveResult(Zenmetor.ContractKiller3.ObjectiveResult result)
		{
			if (Zenmetor.ContractKiller3.PrototypeGame.Mission != null)
			{
				if ((Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref != null &&
					(InternedString)Env.play.rules.gameState.LastPlayedMissionID == Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref.id) ||
					IsSpecialMission())
				   SetStringPlayerRefValue(LAST_PLAYED_MISSION_RESULT, result.ToString());
			}
		}
		
		#endregion
		
		#region monetization counters

		public static int MonetizationCounter()
		{
			return Env.play.rules.gameState.PlayerData.IAPsPurchased;
		}
		
		public static int TotalIAPRevenueInCents()
		{
			// Dollars become whole cents: 12.34 becomes 1234.
			return Mathf.RoundToInt(Env.play.rules.gameState.PlayerData.RealMoneySpent * 100);
		}
		
		public static long HardCurrencyBalance()
		{
			return Env.play.rules.GetCurrencyRules().GetCurrencyAmount(
				Env.play.rules.GetCurrencyRules().GetHCCurrency().id);
		}

		public static long SoftCurrencyBalance()
		{
			return Env.play.rules.GetCurrencyRules().GetCurrencyAmount(
				Env.play.rules.GetCurrencyRules().GetSCCurrency().id);
		}

		public static long ThirdCurrencyBalance()
		{
			return Env.play.rules.GetCurrencyRules().GetCurrencyAmount(
				Env.play.rules.GetCurrencyRules().GetTCCurrency().id);
		}
		
		public static int PlayerLevel()
		{
			return Env.play.rules.GetPlayerLevel();
		}
		
		public static int PlayerExperience()
		{
			// Converts the current level and its progress percentage into an experience value
			// through the rules object.
			return Env.play.rules.GetPlayerExpNew(Env.play.rules.GetPlayerLevel(), Env.play.rules.GetPlayerLevelPercent());
		}
		
		public static float PlayerHealth()
		{
			// Returns the health recorded at mission start, or 0 if none was recorded.
			return PlayerPrefs.GetFloat(PLAYER_HEALTH_ON_MISSION_START, 0);
		}
		
		public static float CurrentPlayerHealth()
		{
			return PlayerPrefs.GetFloat(PLAYER_HEALTH_IN_MISSION, 0);
		}
		
		/// <summary>
		/// Stores the new health and adds only decreases to the room accumulator. Going from 100 to
		/// 80 adds 20. Going up from 80 to 90 adds nothing but still stores 90.
		/// </summary>
		public static void SetCurrentPlayerHealth(int health)
		{
			float healthDecrease = PlayerPrefs.GetFloat(PLAYER_HEALTH_IN_MISSION) - health;
			PlayerPrefs.SetFloat(PLAYER_HEALTH_IN_MISSION, health);
			
			if (healthDecrease > 0)
				IncreasePlayerRefValue(PLAYER_HEALTH_DECREASE_IN_ROOM, Mathf.RoundToInt(healthDecrease));
		}
		
		public static string PlayerRoomHealth()
		{
			return GetStringPlayerRefValue(PLAYER_HEALTH_BY_ROOMS_IN_MISSION);
		}
		
		/// <summary>
		/// Closes the current room. A loss of 5 followed by a loss of 12 gives "005.012". The
		/// accumulator is reset so the next room starts at zero.
		/// </summary>
		public static void PlayerFinishRoom()
		{
			string health = GetStringPlayerRefValue(PLAYER_HEALTH_BY_ROOMS_IN_MISSION);
			health += (string.IsNullOrEmpty(health) ? string.Empty : ".") +
				string.Format("{0:000}", GetPlayerRefValue(PLAYER_HEALTH_DECREASE_IN_ROOM));
			SetStringPlayerRefValue(PLAYER_HEALTH_BY_ROOMS_IN_MISSION, health);
			
			PlayerPrefs.SetInt(PLAYER_HEALTH_DECREASE_IN_ROOM, 0);
		}
		
		public static string BaseUnitSetID()
		{
			return Env.play.rules.gameState.Inventory.GetEquippedBaseUnitSet();
		}
		
		public static int TimeInGame()
		{
			return Env.playTime.GetTimeInGame();
		}
		
		public static int TotalTimeInGame()
		{
			return Env.playTime.GetTotalTimeInGame(true);
		}
		
		/// <summary>
		/// Uses the live mission's reference only when the last mission was special and a live
		/// mission exists. Otherwise it looks up the stored last played id. Returns 0 when neither
		/// resolves.
		/// </summary>
		public static int MissionRoomNumber()
		{
			MissionRef missionRef =  (!Calculator.IsSpecialMission() ||
				Zenmetor.ContractKiller3.PrototypeGame.Mission == null) ? Calculator.GetLastPlayedMissionRef() : Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref;
			
			if (missionRef == null)
				return 0;

			return missionRef.room_wave_sets.Count;
		}

		/// <summary>
		/// Lists room names comma-separated in wave-set order. Returns "unknown" with no mission
		/// and an empty string for a mission without wave sets.
		/// </summary>
		public static string MissionRoomName()
		{
			MissionRef missionRef = (!Calculator.IsSpecialMission() ||
				Zenmetor.ContractKiller3.PrototypeGame.Mission == null) ? Calculator.GetLastPlayedMissionRef() : Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref;
			
			if (missionRef == null)
				return "unknown";
			
			string roomName = string.Empty;
			for (int i = 0; i < missionRef.room_wave_sets.Count; ++i)
			{
				if (i != 0)
					roomName += ",";
				roomName += missionRef.room_wave_sets[i].Room;
			}
			
			return roomName;
		}

		/// <summary>
		/// The special check comes before the null check, so special missions return the stored
		/// type ("invader", "pvp" or "aw") even without a mission reference.
		/// </summary>
		public static string GetLastPlayedMissionType()
		{
			MissionRef missionRef = Calculator.GetLastPlayedMissionRef();

			if (Calculator.IsSpecialMission())
			{
				return PlayerPrefs.GetString(LAST_PLAYED_SPECIAL_MISSION_TYPE);
			}
			
			if (missionRef == null)
				return "unknown";

			return missionRef.mission_type.ToString();
		}

        public static string GetEquippedRobots()
        {
            return string.Join(",", Env.play.rules.GetRobotRules().GetEquippedRobots().ToArray());
        }
		
		/// <summary>
		/// Maps to a tier label. "invader" reports as "pvp", endless missions as "en", elite
		/// missions as "robo", and others as the two-digit chapter order, so order 3 gives "03".
		/// </summary>
		public static string GetLastPlayedMissionTier()
		{
			MissionRef missionRef = Calculator.GetLastPlayedMissionRef();

			if (Calculator.IsSpecialMission())
			{
				string specialType =  PlayerPrefs.GetString(LAST_PLAYED_SPECIAL_MISSION_TYPE);
				return (specialType == "invader") ? "pvp" : specialType;
			}
			
			if (missionRef == null)
				return "unknown";
			
			if (missionRef.mission_type == MissionType.endless)
				return "en";
			
			if (missionRef.IsElite)
				return "robo";

			return missionRef.chapter_ref.order.ToString("00");
		}
		
		public static string GetLastPlayedMissionDifficulty()
		{
			// Prefers the live mission reference whenever a live mission exists. If that mission's
			// reference is null, the result is "unknown" even if a stored id exists.
			MissionRef missionRef = (Zenmetor.ContractKiller3.PrototypeGame.Mission == null) ? Calculator.GetLastPlayedMissionRef() : Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref;
			
			if (missionRef == null)
				return "unknown";

			return missionRef.difficulty;
		}

		public static string GetLastPlayedMissionID()
		{
			MissionRef missionRef = Calculator.GetLastPlayedMissionRef();

			if (Calculator.IsSpecialMission())
			{
				return PlayerPrefs.GetString(LAST_PLAYED_SPECIAL_MISSION_ID);
			}
	
			return Calculator.GetMIDByMissionRef(missionRef);
		}

		/// <summary>
		/// Builds the analytics mission id. Null gives "unknown", walled-garden bots give
		/// "pvp_wg_bot", endless missions give "en_" plus the current server UTC hour and minute
		/// plus "_endless", and others give chapter_number_type.
		/// </summary>
		public static string GetMIDByMissionRef(MissionRef mission)
		{
			if (mission == null)
				return "unknown";

			if (mission is PVPWalledGardenBotRef)
				return "pvp_wg_bot";
			
			if (mission.mission_type == MissionType.endless)
				return "en_" + Env.serverTime.UtcNow.ToString("HHmm") + "_endless";

			int missionNumber = 0;
			try
			{
				string pattern = mission.chapter_ref.elite ? "Elite_Mission_" : "Mission_";
				// TrimStart removes any leading characters drawn from the pattern's character set,
				// not the exact prefix text. "Mission_12" becomes "12". If the remainder is not an
				// integer, the exception is logged and the number stays 0.
				missionNumber = int.Parse(((string)mission.id).TrimStart(pattern.ToCharArray()));
			}
			catch(Exception e)
			{
				Crittercism.LogHandledException(e);
			}
			// Chapter order 3, number 12 and type T give "03_0012_T".
			return mission.chapter_ref.order.ToString("00") + "_" + missionNumber.ToString("0000") + "_" + mission.mission_type.ToString();
		}
		
		public static bool IsLastPlayedMissionChallenge()
		{
			return (PlayerPrefs.GetInt(LAST_PLAYED_MISSION_IS_CHALLENGE, 0) != 0);
		}
		
		/// <summary>
		/// Reads the game state's last played mission, not the PlayerPrefs key, so it can differ
		/// from GetLastPlayedMissionRef.
		/// </summary>
		public static int GetLastPlayedMissionProgress()
		{
			MissionRef missionRef = GetLastPlayedPVEMissionRef();

			return missionRef == null ? 0 : missionRef.mission_progress;
		}

		/// <summary>
		/// Returns -1 before the reference data exists, 200 for any special mission, 0 when no
		/// mission resolves, and otherwise the mission's level.
		/// </summary>
		public static int GetLastPlayedMissionLevel()
		{
			if (Env.play.reference == null)
				return -1;
			
			var mission = (Zenmetor.ContractKiller3.PrototypeGame.Mission == null) ? Calculator.GetLastPlayedMissionRef() : Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref;

			if (IsSpecialMission())
				return 200;

			return mission == null ? 0 : mission.mission_level;
		}
		
		/// <summary>
		/// Resolves the id stored by OnGameplayStarted. An empty id returns null without a lookup.
		/// </summary>
		private static MissionRef GetLastPlayedMissionRef()
		{
			InternedString missionId = new InternedString(Calculator.GetStringPlayerRefValue(LAST_PLAYED_MISSION));

			if (InternedString.IsNullOrEmpty(missionId))
				return null;

			return Env.play.reference.Get<MissionRef>(missionId);
		}

		/// <summary>
		/// Resolves the game state's own last played id, which OnGameplayStarted may not have
		/// overwritten.
		/// </summary>
		private static MissionRef GetLastPlayedPVEMissionRef()
		{
			InternedString missionId = new InternedString(Env.play.rules.gameState.LastPlayedMissionID);

			if (InternedString.IsNullOrEmpty(missionId))
				return null;

			return Env.play.reference.Get<MissionRef>(missionId);
		}

		/// <summary>
		/// Returns the stored result name only for a non-victory outcome. It returns empty when
		/// there is neither a resolvable mission nor a special one, when no result was stored, or
		/// when the result counts as a victory.
		/// </summary>
		public static string FailReason()
		{
			MissionRef missionId = Calculator.GetLastPlayedMissionRef();

			if(!Calculator.IsSpecialMission()
				&& (missionId == null))
				return string.Empty;
			
			string result = Calculator.GetStringPlayerRefValue(LAST_PLAYED_MISSION_RESULT);
			
			if (string.IsNullOrEmpty(result))
				return string.Empty;
			
			// Enum.Parse throws if the stored text is not an ObjectiveResult member name. Values
			// written by OnObjectiveResult come from ToString, so they parse.
			ObjectiveResult objectiveResult = (ObjectiveResult)System.Enum.Parse(typeof(ObjectiveResult), result);
			
			if (Zenmetor.ContractKiller3.ObjectiveController.IsVictory(objectiveResult))
				return string.Empty;

			return result;
		}
		
		/// <summary>
		/// Uses the same checks as FailReason, but a victory maps to "COMPLETED" instead of empty.
		/// </summary>
		public static string GetLmout()
		{
			MissionRef missionId = Calculator.GetLastPlayedMissionRef();
			
			if(!Calculator.IsSpecialMission() && (missionId == null))
				return string.Empty;
			
			string result = Calculator.GetStringPlayerRefValue(LAST_PLAYED_MISSION_RESULT);
			
			if (string.IsNullOrEmpty(result))
				return string.Empty;
			
			ObjectiveResult objectiveResult = (ObjectiveResult)System.Enum.Parse(typeof(ObjectiveResult), result);
			
			if (Zenmetor.ContractKiller3.ObjectiveController.IsVictory(objectiveResult))
				return "COMPLETED";
			
			return result;
		}

		/// <summary>
		/// Returns true only when a stored result exists and ObjectiveController counts it as a
		/// victory.
		/// </summary>
		public static bool IsLastMissionSuccess()
		{
			MissionRef missionRef = Calculator.GetLastPlayedMissionRef();
			
			if(!Calculator.IsSpecialMission() && (missionRef == null))
				return false;
			
			string result = Calculator.GetStringPlayerRefValue(LAST_PLAYED_MISSION_RESULT);
			
			if (string.IsNullOrEmpty(result))
				return false;
			
			ObjectiveResult objectiveResult = (ObjectiveResult)System.Enum.Parse(typeof(ObjectiveResult), result);
			
			if (Zenmetor.ContractKiller3.ObjectiveController.IsVictory(objectiveResult))
				return true;
			
			return false;
		}
		
		/// <summary>
		/// The PVE key is written only when a PVE mission starts, so this returns the last PVE
		/// mission even after later PVP or special play.
		/// </summary>
		public static MissionRef GetLastPVEMissionRef()
		{
			InternedString missionId = new InternedString(GetStringPlayerRefValue(LAST_PLAYED_PVE_MISSION));

			if (InternedString.IsNullOrEmpty(missionId))
				return null;

			return Env.play.reference.Get<MissionRef>(missionId);
		}

		public static string GetVersion()
		{
            return Zenmetor.UnityBuildSystem.BuildInfo.bundleVersion;
		}
		
		/// <summary>
		/// Raw push payload in "id:text" form, kept only in memory until replaced.
		/// </summary>
		private static string _pushContent = string.Empty;
		
		public static void SavePushContent(string content)
		{
			_pushContent = content;
		}
		
		public static string GetPUSHContentID()
		{
			if (string.IsNullOrEmpty(_pushContent))
				return string.Empty;
			
			// "42:Hello" gives id "42" and text "Hello". Text after a second colon is dropped by
			// GetPUSHText because only the second piece is returned.
			string[] parts = _pushContent.Split(new char[] { ':' });
			
			return parts.Length <= 0 ? string.Empty : parts[0];
		}
		
		public static string GetPUSHText()
		{
			if (string.IsNullOrEmpty(_pushContent))
				return string.Empty;
			
			string[] parts = _pushContent.Split(new char[] { ':' });
			
			return parts.Length <= 1 ? string.Empty : parts[1];
		}
		
		public static string IAPTransactionId(IAPContext context)
		{
			return context.transactionId;
		}
		
		public static string CurrentScreen()
		{
			return Zenmetor.ContractKiller3.Utils.FindObjectOfType<ScreensManager>().GetCurrentScreenName();
		}
		
		public static string IAPOrigin(IAPContext context)
		{
			return context.origin.ToString();
		}
		
		public static string IAPPack(IAPContext context)
		{
			// Strips the analytics prefix wherever it occurs in the product id. Returns null when
			// the context has no IAP.
			return (context.iap == null) ? null : context.iap.Get_product_id().Replace(Env.gameAnalytics.iapAnalyticPrefix, string.Empty);
		}

		/// <summary>
		/// Currency packs report their currency id in upper case, other store items report "ITEM",
		/// and contexts without an IAP report "OTHER".
		/// </summary>
		public static string IAPType(IAPContext context)
		{
			string type = "OTHER";
			
			if (context.iap != null)
			{
				var storeItem = Env.play.reference.Get<StoreItemRef>(context.iap.Get_store_item_id());
				EntityRef itemRef = storeItem.item;
				if (itemRef is CurrencyRef)
					type = ((string)itemRef.id).ToUpper();
				else
					type = "ITEM";
			}
			
			return type;
		}

		public static int IAPCost(IAPContext context)
		{
			// Price in whole cents: 4.99 becomes 499. Contexts without an IAP give 0.
			return context.iap == null ? 0 : Mathf.RoundToInt(context.iap.Get_default_price() * 100); //<- cents
		}
		
		/// <summary>
		/// Counts energy as the current energy, plus one per single recharger, plus a full bar per
		/// full recharger. With 3 energy, 2 single rechargers, 1 full recharger and max 10, the
		/// result is 3 + 2 + 10 = 15.
		/// </summary>
		public static int Fuel()
		{
			int currentFuel = Env.play.rules.GetEnergy();
			long oneEnergyAmount = Env.play.rules.GetCountableItemCount(CountableItem.id(CountableItemType.one_energy_recharger));
			long fullEnergyAmount = Env.play.rules.GetCountableItemCount(CountableItem.id(CountableItemType.full_energy_recharger));
			return currentFuel + (int)oneEnergyAmount + (int)fullEnergyAmount * Env.play.rules.GetMaxEnergy();
		}
		
		public static long OpponentBasePower()
		{
			return GetLongValue(OPPONENT_BASE_POWER);
		}
		
		/// <summary>
		/// Returns 1 after SetRevenge(true), 0 after SetRevenge(false), and 0 if never set.
		/// </summary>
		public static int GetRevengeStatus()
		{
			return Calculator.GetPlayerRefValue(PVP_REVENGE);
		}

		public static string GetOpponentID()
		{
			return (Env.play.rules.gameState.ActiveDuelData == null) ? null : Env.play.rules.gameState.ActiveDuelData.opponentId;
		}
		
		/// <summary>
		/// This and the two getters below return 0 whenever no duel is active, even if a value is
		/// stored.
		/// </summary>
		public static int GetOpponentRating()
		{
			return (Env.play.rules.gameState.ActiveDuelData == null) ? 0 :
				PlayerPrefs.GetInt(OPPONENT_VICTORY_POINTS, 0);
		}

		public static int GetPlayerRewardedVP()
		{
			return (Env.play.rules.gameState.ActiveDuelData == null) ? 0 :
				PlayerPrefs.GetInt(PLAYER_REWARD_VICTORY_POINTS, 0);
		}
		
		public static int GetPlayerRewardedAP()
		{
			return (Env.play.rules.gameState.ActiveDuelData == null) ? 0 :
				PlayerPrefs.GetInt(PLAYER_REWARD_ASSASSIN_POINTS, 0);
		}

		/// <summary>
		/// Returns three "[current,next]" ranges for the player's bracket: spent money, victory
		/// points and AP from the parent event. Each next value is the smallest threshold above the
		/// current bracket within the same event, or "max" if no bracket is higher. With no current
		/// bracket, all three entries stay empty.
		/// </summary>
		public static string[] GetBracketEventBracketParams ()
		{
			var result = new string[] {string.Empty, string.Empty, string.Empty};

			if(!string.IsNullOrEmpty(Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId))
			{
				var bracketRef = Env.play.reference.Find<PVPEventBracketRef>(new InternedString(
					Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId));

				if(bracketRef != null)
				{
					// Compares only brackets that belong to the same special event as the player's
					// bracket.
					var brackets = Env.play.reference.GetAll<PVPEventBracketRef>().Where(b => string.Equals(b.specialEventID, bracketRef.specialEventID)).ToList();

					var hasAPGrowingEvents = brackets.Find(b => b.minAPInParentEvent > 0) != null;
					// If any bracket requires AP from a parent event, only brackets whose parent
					// is the player's last finished event are kept.
					if(hasAPGrowingEvents)
					{
						brackets.RemoveAll(b => !string.Equals(b.parentEventID, Env.play.rules.gameState.PlayerData.LastFinishedEventName));
					}

					var usdRequiredMax = -1f;
					var vpRequiredMin = -1;
					var apRequiredMin = -1;

					// Each dimension is scanned independently. Only thresholds strictly greater
					// than the current bracket's count, and the smallest such one wins, with -1
					// meaning none was found yet.
					for(int i = 0; i < brackets.Count; ++i)
					{
						if(brackets[i].minVP > bracketRef.minVP)
						{
							if(vpRequiredMin < 0 || brackets[i].minVP < vpRequiredMin)
							{
								vpRequiredMin = brackets[i].minVP;
							}
						}
						if(brackets[i].minSpentMoney > bracketRef.minSpentMoney)
						{
							if(usdRequiredMax < 0 || brackets[i].minSpentMoney < usdRequiredMax)
							{
								usdRequiredMax = brackets[i].minSpentMoney;
							}
						}
						if(brackets[i].minAPInParentEvent > bracketRef.minAPInParentEvent)
						{
							if(apRequiredMin < 0 || brackets[i].minAPInParentEvent < apRequiredMin)
							{
								apRequiredMin = brackets[i].minAPInParentEvent;
							}
						}
					}

					// Current min VP 100 with others at 50, 200 and 300 gives "[100,200]". If no
					// bracket exceeds 100, the result is "[100,max]".
					result[0] = string.Format("[{0},{1}]", bracketRef.minSpentMoney, 
						(usdRequiredMax > 0 ? (usdRequiredMax).ToString() : "max"));
					result[1] = string.Format("[{0},{1}]", bracketRef.minVP, 
						(vpRequiredMin > 0 ? (vpRequiredMin).ToString() : "max"));
					result[2] = string.Format("[{0},{1}]", bracketRef.minAPInParentEvent, 
						(apRequiredMin > 0 ? (apRequiredMin).ToString() : "max"));
				}
			}

			return result;
		}

		public static void SaveClanEventRank(int rank)
		{			
			// Stores 0 instead of the rank when no clan event or clan season is active.
			PlayerPrefs.SetInt(CLAN_EVENT_RANK, (Env.clan.rules.HasActiveClanEvent() || Env.clan.rules.HasActiveClanSeason()) ? rank : 0);
		}
		
		public static void SaveGlobalEventRank(int rank)
		{
			PlayerPrefs.SetInt(GLOBAL_EVENT_RANK, rank);
		}
		
		public static void SaveBracketEventRank(int rank)
		{
			PlayerPrefs.SetInt(BRACKET_EVENT_RANK, rank);
		}
		
		public static int GetClanEventRank()
		{
			return PlayerPrefs.GetInt(CLAN_EVENT_RANK, 0);
		}
		
		public static int GetGlobalEventRank()
		{
			return PlayerPrefs.GetInt(GLOBAL_EVENT_RANK, 0);
		}
		
		public static int GetBracketEventRank()
		{
			return PlayerPrefs.GetInt(BRACKET_EVENT_RANK, 0);
		}
		
		public static string GetCurrentBracketEventUniqueBracketId()
		{
			string result = string.Empty;
			
			if(!string.IsNullOrEmpty(Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketName))
			{
				result = Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketName;
			}
			
			return result;
		}
		
		/// <summary>
		/// Remembers the event's start under "current_" plus the event id. DateTime.ToString uses
		/// the current culture's format.
		/// </summary>
		public static void StartPVPEvent (string event_id, DateTime start_date)
		{
			var dateKey = "current_"+event_id;
			PlayerPrefs.SetString(dateKey, start_date.ToString());
		}
		
		/// <summary>
		/// Copies the remembered start into "last_" plus the event id. It copies an empty string if
		/// StartPVPEvent never ran for that id.
		/// </summary>
		public static void FinishPVPEvent (string event_id)
		{
			var dateKey = "current_"+event_id;
			var camp_start_date = PlayerPrefs.GetString(dateKey, string.Empty);
			var prefKey = "last_"+event_id;
			PlayerPrefs.SetString(prefKey, camp_start_date);
		}
		
		/// <summary>
		/// Joins the last finished event name and its remembered start as name_start. Returns empty
		/// when no event has finished, and "name_" when no start was recorded.
		/// </summary>
		public static string GetLastPVPEventId ()
		{
			string result = string.Empty;
			
			var campaign_name = Env.play.rules.gameState.PlayerData.LastFinishedEventName;
			
			if(!string.IsNullOrEmpty(campaign_name))
			{
				var time_key = "last_"+campaign_name;
				var time = PlayerPrefs.GetString(time_key, string.Empty);
				
				result = campaign_name + "_" + time;
			}
				
			return result;
		}

		public static string GetPlayerID()
		{
			return Telbeto.Instance.playerInfo.playerId;
		}

		#endregion

		#region EVENTS

		public static string GetDronePartsString()
		{
			return string.Empty;
		}
		
		public static string GetDronesString()
		{
			return string.Empty;
		}

		public static string GetActiveDroneString()
		{
			return string.Empty;
		}

		/// <summary>
		/// Formats entries as "id:count" joined by commas, in the dictionary's enumeration order.
		/// </summary>
		private static string DictionaryToString<T>(Dictionary<T, int> dict) where T : EntityRef
		{
			string dataString = string.Empty;
			
			foreach (var item in dict)
			{
				if (!string.IsNullOrEmpty(dataString))
					dataString += ",";
				
				dataString += item.Key.id + ":" + item.Value;
			}
			
			return dataString;
		}
		
		public static string ActiveSubscriptionPack()
		{
			// Reports only the first subscription's product id. Returns null when none exist.
			if (Env.play.rules.gameState.subscriptions != null && Env.play.rules.gameState.subscriptions.Count > 0)
				return Env.play.rules.gameState.subscriptions[0].productId;

			return null;
		}
		#endregion

		#region ECONOMY
		/// <summary>
		/// Returns a weapon's star count as text. Weapon craft parts use the weapon from their
		/// first linked store item. Anything else, including null, returns "undefine".
		/// </summary>
		public static string GetItemRegion(EntityRef itemRef)
		{
			string region = "undefine";
			
			if (itemRef != null)
			{
				PlayerWeaponRef weapon = null;
				if (itemRef is PlayerWeaponRef)
					weapon = itemRef as PlayerWeaponRef;
				else if (itemRef is CraftPartRef && (itemRef as CraftPartRef).IsWeaponPart())
				{
					var storeItem = (itemRef as CraftPartRef).linkedStoreItems[0];
					weapon = storeItem.item as PlayerWeaponRef;
				}
				
				if (weapon != null)
					region = weapon.stars.ToString();
			}
			
			return region;
		}

		public static string GetPayersString()
		{
			// Any recorded IAP purchase makes the player a payer.
			return MonetizationCounter() <= 0 ? "NONPAYERS" : "PAYERS";
		}

		public static void SetSpeedUpgrade(UpgradeRef item)
		{
			// Remembers which upgrade was sped up. GetItemName compares a purchase's id against it
			// to pick the "_speedup" suffix.
			SetStringPlayerRefValue(SPEED_UPGRADE_PREF, item.id);
		}

		/// <summary>
		/// Robot evolutions report the robot id plus the level being reached: evolving from level 2
		/// gives robot id + "3_up". Other items report their own id. A null store item gives empty.
		/// </summary>
		public static string GetItemIdFromStoreItem(StoreItemRef storeItem)
		{
			if (storeItem == null)
				return string.Empty;

			RobotEvolveRef evolve = storeItem.item as RobotEvolveRef;
			if (evolve != null)
			{
				int newLevel = evolve.level + 1;
				return evolve.robot.id + newLevel.ToString() + "_up";
			}
			else
				return storeItem.item.id;
		}
		
		/// <summary>
		/// Builds the reported name for purchases. Weapon upgrades use the main item's id with a
		/// suffix, base upgrades use their own id with a suffix, and anything else returns the
		/// context's item id. Returns empty when the item id or purchased ref is missing.
		/// </summary>
		public static string GetItemName(EconomyContext context)
		{
			if (string.IsNullOrEmpty(context.itemId) || context.purchasedItemRef == null)
				return string.Empty;
			
			bool isSpeedUpgrade = string.Equals(GetStringPlayerRefValue(SPEED_UPGRADE_PREF), context.purchasedItemRef.id);
			
			WeaponUpgradeRef weaponUpgrade = context.purchasedItemRef as WeaponUpgradeRef;
			if (weaponUpgrade != null)
			{
				string itemSubId;
				// Whole-tier upgrades use "_fullup" at tier 1 or below and "_efullup" above,
				// regardless of the speed-up marker.
				if (weaponUpgrade.parameter_id == UpgradeType.weapon_upgrade_whole_tier)
					itemSubId = weaponUpgrade.tier <= 1 ? "_fullup" : "_efullup";
				else
					itemSubId = isSpeedUpgrade ? "_speedup" : "_up";
				
				return context.mainItemRef.id + itemSubId;
			}
			
			BaseUpgradeRef baseUpgrade = context.purchasedItemRef as BaseUpgradeRef;
			if (baseUpgrade != null)
			{
				return baseUpgrade.id + (isSpeedUpgrade ? "_speedup" : "_up");
			}
			
			return context.itemId;
		}
		
		/// <summary>
		/// The GUID is stored under the item id itself as the key, so the id shares the PlayerPrefs
		/// key space with the fixed keys above.
		/// </summary>
		public static string CreateSINK_GUID(string itemId)
		{
			string guid = GetRandomGUID();
			SetStringPlayerRefValue(itemId, guid);
			return guid;
		}
		
		public static void SetSINK_GUID(string itemId, string guid)
		{
			SetStringPlayerRefValue(itemId, guid);
		}
		
		public static string GetSINK_GUID(string itemId)
		{
			return Calculator.GetStringPlayerRefValue(itemId);
		}
		
		#endregion
		
		#region MISSION
		
		public static InternedString GetWeaponId(WeaponType weaponType)
		{
			// Returns InternedString.Null when no weapon of that type is equipped, which GetWeapon
			// treats as empty.
			return HasWeaponOfType(weaponType) ? Env.play.rules.GetEquippedWeaponByType(weaponType).id : InternedString.Null;
		}
		
		public static string GetArmorId()
		{
			ArmorData armor = Env.play.rules.gameState.Inventory.GetEquippedArmor();
			return armor == null ? null : armor.Id;
		}
		
		public static long GetCountableAmount(CountableItemType type)
		{
			return Env.play.rules.gameState.Inventory.GetCountableItemCount(CountableItem.id(type));
		}
		
		public static bool HasWeaponOfType(WeaponType weaponType)
		{
			return Env.play.rules.GetEquippedWeaponByType(weaponType) != null;
		}
		
		public static bool HasArmor()
		{
			return Env.play.rules.gameState.Inventory.GetEquippedArmor() != null;
		}
		
		public static int KnifesUsedInMission()
		{
			return GetPlayerRefValue(KNIFES_USED_IN_MISSION);
		}
		
		public static int EmpUsedInMission()
		{
			return GetPlayerRefValue(EMP_USED_IN_MISSION);
		}
		
		public static int FragUsedInMission()
		{
			return GetPlayerRefValue(FRAG_USED_IN_MISSION);
		}
		
		public static int StickyUsedInMission()
		{
			return GetPlayerRefValue(STICKY_USED_IN_MISSION);
		}
		
		public static int MedkitsUsedInMission()
		{
			return GetPlayerRefValue(MEDKITS_USED_IN_MISSION);
		}
		
		public static int RocksUsedInMission()
		{
			return GetPlayerRefValue(LAW_ROCKETS_USED_IN_MISSION);
		}

		/// <summary>
		/// Reports the enemy that did the most damage as name_total, with the total cut to an int.
		/// {a: 10.7, b: 3} gives "a_10". Only strictly larger totals replace the current pick, so
		/// with no damage the result is "none_0".
		/// </summary>
		public static string GetDamageDonePerEnemyInMission()
		{
			var mostDamaged = new KeyValuePair<string, float>("none", 0f);
			foreach (var item in _damageDonePerEnemyInMission)
			{
				if(mostDamaged.Value < item.Value)
					mostDamaged = item;
			}

			return mostDamaged.Key + "_" + ((int)mostDamaged.Value).ToString();
		}

		/// <summary>
		/// Lists each distinct tier-1, non-hidden upgrade parameter in upgrade order as a
		/// four-digit count, joined by dots, for example "0002.0000.0005".
		/// </summary>
		public static string GetWeaponUpgradeString(PlayerWeaponDescriptor weapon)
		{
			string[] result = (from u in weapon.WeaponRef.upgrades
			                   where u.tier == 1 && !Env.play.IsUpgradeHidden(u)
			                   orderby u.order
			                   select u.parameter_id).Distinct().Select(u => string.Format("{0:0000}", weapon.GetUpgradesCount(u))).ToArray();
			return string.Join(".", result);
		}
		
		/// <summary>
		/// Returns null when no weapon of that type is equipped or no player object exists.
		/// </summary>
		public static PlayerWeaponDescriptor GetWeapon(WeaponType weaponType)
		{
			InternedString weaponId = GetWeaponId(weaponType);
			
			if (InternedString.IsNullOrEmpty(weaponId))
				return null;
			
			if (Env.player == null)
				return null;
			
			return Env.player.GetWeapon(weaponId);
		}
		
		#endregion
		
		#region NAVIGATION

		/// <summary>
		/// The previous destination becomes the new origin, so the two keys always hold the last
		/// two screens.
		/// </summary>
		public static void SetNavigation(string toScreen)
		{
			SetStringPlayerRefValue(NAVIGATION_FROM_SCREEN, GetDestinationNavigation());
			SetStringPlayerRefValue(NAVIGATION_TO_SCREEN, toScreen);
		}

		#endregion
		
		#region VIP EVENT

		public static void SetOnboardingVIPEventCompleted(bool completed)
		{
			// Convert.ToInt32 stores true as 1 and false as 0.
			PlayerPrefs.SetInt(VIP_EVENT_ONBOARD_COMPLETED, Convert.ToInt32(completed));
		}
		
		public static string GetOnboardingVIPEventCompleted()
		{
			// Returns "1" or "0". It also returns "0" when never set.
			return PlayerPrefs.GetInt(VIP_EVENT_ONBOARD_COMPLETED).ToString();
		}
		
		public static void SetMaxLevelInVIP(int lvl)
		{
			PlayerPrefs.SetInt(VIP_EVENT_MAX_LEVEL, Convert.ToInt32(lvl));
		}
		
		public static int GetMaxLevelInVIP()
		{
			return PlayerPrefs.GetInt(VIP_EVENT_MAX_LEVEL);
		}
		
		public static void SetMaxLevelInPrevVIP(int lvl)
		{
			PlayerPrefs.SetInt(VIP_EVENT_PREV_MAX_LEVEL, Convert.ToInt32(lvl));
		}
		
		public static int GetMaxLevelInPrevVIP()
		{
			return PlayerPrefs.GetInt(VIP_EVENT_PREV_MAX_LEVEL);
		}

		public static void SetMaxAwardInVIP(InternedString award)
		{
			SetStringPlayerRefValue(VIP_EVENT_MAX_AWARD, award);
		}
		
		public static string GetMaxAwardInVIP()
		{
			return GetStringPlayerRefValue(VIP_EVENT_MAX_AWARD);
		}
		
		public static void SetMaxAwardInPrevVIP(string award)
		{
			SetStringPlayerRefValue(VIP_EVENT_PREV_MAX_AWARD, award);
		}
		
		public static string GetMaxAwardInPrevVIP()
		{
			return GetStringPlayerRefValue(VIP_EVENT_PREV_MAX_AWARD);
		}
		
		public static void SetCompletedEvents(string events)
		{
			SetStringPlayerRefValue(VIP_EVENT_COMPLETED, events);
		}
		
		public static string GetCompletedEvents()
		{
			return GetStringPlayerRefValue(VIP_EVENT_COMPLETED);
		}

		public static void SetParticipatedEvents(string events)
		{
			SetStringPlayerRefValue(VIP_EVENT_PARTICIPATED, events);
		}
		
		public static string GetParticipatedEvents()
		{
			return GetStringPlayerRefValue(VIP_EVENT_PARTICIPATED);
		}

		/// <summary>
		/// Records a reward as the event's highest level and award so far. If no event name is
		/// stored, it adopts the current VIP event. With neither a stored nor a current event,
		/// nothing is recorded.
		/// </summary>
		public static void SetVIPEventReward(VIPEventRewardRef rew)
		{
			var vipEvent = new InternedString(GetStringPlayerRefValue(VIP_EVENT_NAME));
			var currentVIPEvent = Env.play.rules.RefreshAndGetCurrentVIPEvent();
			
			if(InternedString.IsNullOrEmpty(vipEvent))
			{
				if(currentVIPEvent != null)
					SetVIPEventName(currentVIPEvent.id);
				else
					return;
			}
			
			// Reread because SetVIPEventName may have just written the name.
			vipEvent = new InternedString(GetStringPlayerRefValue(VIP_EVENT_NAME));
			
			SetMaxLevelInVIP(rew.level);
			SetMaxAwardInVIP(rew.id);
			
			// The event's last reward is treated as the top one. Reaching it appends the event to
			// the completed list.
			List<VIPEventRewardRef> rewardRefs = Env.play.reference.Get<VIPEventRef>(vipEvent).rewards;
			
			// Each entry is added with a leading comma, so the list reads like ",evA,evB".
			if (rewardRefs[rewardRefs.Count - 1].id == (InternedString)GetMaxAwardInVIP())
				SetCompletedEvents(GetCompletedEvents() + "," + vipEvent);
		}
		
		public static string GetVIPEventName()
		{
			return GetStringPlayerRefValue(VIP_EVENT_NAME);
		}
		
		public static void RemoveVIPEventName()
		{
			PlayerPrefs.DeleteKey(VIP_EVENT_NAME);
		}

		/// <summary>
		/// Does nothing if the id is unchanged. On a change it closes out the old event and starts
		/// fresh for the new one.
		/// </summary>
		public static void SetVIPEventName(InternedString id)
		{
			InternedString oldEvent = new InternedString(GetStringPlayerRefValue(VIP_EVENT_NAME));
			if (oldEvent != id)
			{
				if (!InternedString.IsNullOrEmpty(oldEvent))
				{
					VIPEventRef vipEvent = Env.play.reference.Find<VIPEventRef>(oldEvent);
					// Leaving an autorun event marks VIP onboarding as completed.
					if (vipEvent != null && vipEvent.autorun)
						SetOnboardingVIPEventCompleted(true);
				}
				
				if (!InternedString.IsNullOrEmpty(id))
					SetParticipatedEvents(GetParticipatedEvents() + "," + id);
				
				SetMaxLevelInPrevVIP(GetMaxLevelInVIP());
				SetMaxLevelInVIP(0);
				// Carries the current max level and award into the "prev" keys. Only the text
				// after the award's last underscore is kept, so "r_5" gives "5", and the reset
				// value "0" stays "0".
				SetMaxAwardInPrevVIP(GetMaxAwardInVIP().Split('_').Last());
				SetMaxAwardInVIP(new InternedString("0"));
				SetVIPEventTargetReward("0");
				SetVIPEventCurrentReward("0");
				SetVIPEventInitialReward("0");
				SetVIPEventLastRewardLevel("0");
				
				// The name is written last, so the reads above still see the old event's values.
				SetStringPlayerRefValue(VIP_EVENT_NAME, id);
			}
		}
		
		public static void SetVIPEventTargetReward(string id)
		{
			SetStringPlayerRefValue(VIP_EVENT_TARGET_REWARD, id);
		}
		
		public static void SetVIPEventCurrentReward(string id)
		{
			SetStringPlayerRefValue(VIP_EVENT_CURRENT_REWARD, id);
		}

		public static void SetVIPEventInitialReward(string id)
		{
			SetStringPlayerRefValue(VIP_EVENT_INITIAL_REWARD, id);
		}
		
		public static void SetVIPEventLastRewardLevel(string id)
		{
			SetStringPlayerRefValue(VIP_EVENT_LAST_REWARD_LEVEL, id);
		}
		
		public static string GetVIPEventLastRewardLevel()
		{
			return GetStringPlayerRefValue(VIP_EVENT_LAST_REWARD_LEVEL);
		}
		
		public static string GetVIPEventTargetReward()
		{
			return GetStringPlayerRefValue(VIP_EVENT_TARGET_REWARD);
		}
		
		public static string GetVIPEventInitialReward()
		{
			return GetStringPlayerRefValue(VIP_EVENT_INITIAL_REWARD);
		}
		
		public static string GetVIPEventCurrentReward()
		{
			return GetStringPlayerRefValue(VIP_EVENT_CURRENT_REWARD);
		}
		
		#endregion

		public static string GetOriginNavigation()
		{
			return GetStringPlayerRefValue(NAVIGATION_FROM_SCREEN);
		}

		public static string GetDestinationNavigation()
		{
			return GetStringPlayerRefValue(NAVIGATION_TO_SCREEN);
		}
		
		public static void SetMBox(string item_type, string content)
		{
			PlayerPrefs.SetString(MBOX_TYPE, item_type);
			PlayerPrefs.SetString(MBOX_REWARD_CONTENT, content);
		}
		
		public static string GetMBoxType()
		{
			return PlayerPrefs.GetString(MBOX_TYPE);
		}
		
		public static string GetMBoxContent()
		{
			return PlayerPrefs.GetString(MBOX_REWARD_CONTENT);
		}

		/// <summary>
		/// Reports, as armor.ai.guns with three digits each, how many levels deep each equipped
		/// base upgrade is. That depth is its parent level count plus one, so depths 2, 0 and 4
		/// give "002.000.004". Economy upgrades are skipped.
		/// </summary>
		public static string BaseDefenseNodeTotalCount()
		{
			int armorNodes = 0;
			int aiNodes = 0;
			int gunsNodes = 0;
			
			foreach (var baseUpgrade in InventoryUtils.GetBaseUpgrades(Env.play.rules.gameState.Inventory))
			{
				if (baseUpgrade.Key == UpgradeType.base_parameter_economy)
					continue;
				
				BaseUpgradeRef baseRef = Env.play.reference.Get<BaseUpgradeRef>(baseUpgrade.Value);
					
				switch (baseUpgrade.Key)
				{
				case UpgradeType.base_parameter_ai_level:
					aiNodes = baseRef.parent_levels_count + 1;
					break;
				case UpgradeType.base_parameter_sentry_gun_level:
					gunsNodes = baseRef.parent_levels_count + 1;
					break;
				case UpgradeType.base_parameter_player_health:
					armorNodes = baseRef.parent_levels_count + 1;
					break;
				}
			}
			
			return string.Format("{0:000}.{1:000}.{2:000}", armorNodes, aiNodes, gunsNodes);
		}
		
		public static string BaseDefenseName()
		{
			return Env.play.rules.gameState.Inventory.GetEquippedBaseUnitSet();
		}
		
		public static long BaseDefensePower()
		{
			// Looks up the equipped base unit set and asks Env.play for its power.
			BaseUnitSetRef baseRef = Env.play.reference.Get<BaseUnitSetRef>(Env.play.rules.gameState.Inventory.GetEquippedBaseUnitSet());
			return Env.play.GetPower(baseRef);
		}

		public static string BaseDefenseUpgradesPerSession()
		{
			// Reports the count, the count plus one and a constant 1. A count of 2 gives
			// "002.003.001".
			float count = GetPlayerRefValue(BASE_UPGRADES_PER_SESSION_WILL_BE_FINISH);
			
			return string.Format("{0:000}.{1:000}.{2:000}", count, count + 1, 1);
		}
			
		/// <summary>
		/// Writes one six-digit counter per currency flagged for analytics, each followed by a dot.
		/// Counters of 15 and 0 give "000015.000000.".
		/// </summary>
		public static string GetCurrencyValuesWithPrefix(string prefix)
		{
			StringBuilder world = new StringBuilder();
			
			foreach(var currency in Env.play.reference.GetAll<CurrencyRef>())
			{
				if (!currency.trackInAnalytics)
					continue;
				
				world.AppendFormat("{0:000000}.", GetPlayerRefValue(prefix, currency));
			}
			
			return world.ToString();
		}
		
		public static string BaseDefenseSpentPerSession()
		{
			return GetCurrencyValuesWithPrefix(BASE_SPENT_PER_SESSION_PREFIX);
		}
		
		public static int ArmorDamagedInMission()
		{
			return GetPlayerRefValue(ARMOR_DAMAGED_IN_MISSION);
		}
		
		public static void SetWUS_USGUID()
		{
			// Each call replaces the stored value with a new random 32-character GUID.
			SetStringPlayerRefValue(WUS_USGUID, GetRandomGUID());
		}
		
		public static void ClearWUS_USGUID()
		{
			SetStringPlayerRefValue(WUS_USGUID, string.Empty);
		}
		
		public static string GetWUS_USGUID()
		{
			return GetStringPlayerRefValue(WUS_USGUID);
		}
		
		/// <summary>
		/// Sums the parent level count plus one over every upgrade of every owned weapon.
		/// </summary>
		public static int WeaponUpgradeNodeTotalCount()
		{
			int nodes = 0;
			foreach (string weapon in Env.play.rules.gameState.Inventory.GetAllWeapons())
			{
				foreach (var playerWeaponUpgrade in Env.play.rules.gameState.Inventory.GetUpgrades(weapon))
				{
					WeaponUpgradeRef upgrade = Env.play.reference.Get<WeaponUpgradeRef>(playerWeaponUpgrade.Value);
					nodes += upgrade.parent_levels_count + 1;
				}
			}
			
			return nodes;
		}
		
		public static string WeaponUpgradeUpgradesPerSession()
		{
			// Beginning, end and full counts for weapon upgrades, each three digits, for example
			// "004.002.001".
			return string.Format("{0:000}.{1:000}.{2:000}", GetPlayerRefValue(WU_UPGRADES_PER_SESSION_BEGINNING), GetPlayerRefValue(WU_UPGRADES_PER_SESSION_END),
				GetPlayerRefValue(WU_UPGRADES_PER_SESSION_FULL));
		}
		
		public static string WeaponUpgradeSpentPerSession()
		{
			return GetCurrencyValuesWithPrefix(WU_SPENT_PER_SESSION_PREFIX);
		}
		
		/// <summary>
		/// Appends the partner to one list and the guid to the other, keeping the two lists
		/// index-aligned. The first entry is written without a comma.
		/// </summary>
		public static void AddWatchingVideo(AD_Partners partnerVideo, string guid)
		{
			string watchedPartners = GetStringPlayerRefValue(AD_VIDEO_WATCHED_PARTNERS);
			watchedPartners += (string.IsNullOrEmpty(watchedPartners) ? string.Empty : ",") + partnerVideo.ToString();
			SetStringPlayerRefValue(AD_VIDEO_WATCHED_PARTNERS, watchedPartners);
			
			string watchedGuids = GetStringPlayerRefValue(AD_VIDEO_WATCHED_GUIDS);
			watchedGuids += (string.IsNullOrEmpty(watchedGuids) ? string.Empty : ",") + guid;
			SetStringPlayerRefValue(AD_VIDEO_WATCHED_GUIDS, watchedGuids);
		}
		
		/// <summary>
		/// Pairs guids with partners by index up to the shorter list. A repeated guid keeps the
		/// later partner. Any exception is logged with list lengths and the first two elements, and
		/// whatever was built so far is returned.
		/// </summary>
		public static Dictionary<string, string> GetWatchedVideoPartners()
		{
			var table = new Dictionary<string, string>();
			string[] items = null;
			string[] guids = null;
			int count = -1;

			try
			{
				items = GetStringPlayerRefValue(AD_VIDEO_WATCHED_PARTNERS).Split(",".ToCharArray());
				guids = GetStringPlayerRefValue(AD_VIDEO_WATCHED_GUIDS).Split(",".ToCharArray());
				
				// Empty stored strings split into one empty element each, so an empty history
				// yields a single entry with an empty guid key.
				count = Mathf.Min(items.Length, guids.Length);
				for (int i = 0; i < count; ++i)
				{
					table[guids[i]] = items[i];
				}
			}
			catch(Exception e)
			{
				string message = CombineErrorMessage(items, "partners");
				
				message += CombineErrorMessage(guids, "guid");
				
				message += string.Format(" : min length = {0}", count);

				message = e.Message + message;

				AnaliticException myEx = new AnaliticException(message, e);
				Crittercism.LogHandledException(myEx);
			}

			return table;
		}

		/// <summary>
		/// Describes an array for the error log by its length and at most its first two elements,
		/// or marks it as null.
		/// </summary>
		private static string CombineErrorMessage(string[] element, string name) 
		{
			string result = string.Empty;
			if(element != null)
			{
				result += string.Format(" : {0} length = {1}", name, element.Length);
				for(int i = 0; i < element.Length && i < 2; ++i)
				{							
					result += string.Format(" : element_{0} = {1}", i, element[i]);
				}
			}
			else
				result += " : " + name + "= null";
			
			return result;
		}

		public static void ClearWatchVideoList()
		{
			SetStringPlayerRefValue(AD_VIDEO_WATCHED_PARTNERS, string.Empty);
			SetStringPlayerRefValue(AD_VIDEO_WATCHED_GUIDS, string.Empty);
		}
		
		public static void SetCVAOfferGUID(string offerType, string guid)
		{
			SetStringPlayerRefValue(offerType + "offer", guid);
		}
		
		public static string GetCVAOfferGUID(string offerType)
		{
			return GetStringPlayerRefValue(offerType + "offer");
		}

		/// <summary>
		/// Updates the in-memory list and the persisted comma list together, so a restart followed
		/// by ResetSessionParameters restores the same set.
		/// </summary>
		public static void RegisterMail(string mailId)
		{
			_readedMessages.Add(mailId);
			
			string messages = GetStringPlayerRefValue(READED_MAIL_LIST);
			messages += (string.IsNullOrEmpty(messages) ? string.Empty : ",") + mailId;
			SetStringPlayerRefValue(READED_MAIL_LIST, messages);
		}

		public static bool IsKontagentAlreadyRegisterMail(string mailId)
		{
			// Checks only the in-memory list, which is filled from the persisted one by
			// ResetSessionParameters.
			return _readedMessages.Contains(mailId);
		}

		/// <summary>
		/// Seconds elapsed since the given time, compared against UtcNow without regard to
		/// DateTimeKind. Times in the future give 0.
		/// </summary>
		public static double GetSpentSeconds(DateTime dateTimeFrom)
		{
			double seconds = 0;
			DateTime timeNow = DateTime.UtcNow;
			
			if (dateTimeFrom <= timeNow)
			{
				seconds = (System.DateTime.UtcNow - dateTimeFrom).TotalSeconds;
			}
			
			return seconds;
		}

		public static int Round(double seconds)
		{
			int rounded = -1;
			try
			{
				// Convert.ToInt32 rounds to the nearest integer, with halves going to the even
				// neighbour. Values outside the int range throw, are logged, and give -1.
				rounded = Convert.ToInt32(seconds);
			}
			catch(Exception e)
			{
				Crittercism.LogHandledException(e);
			}
			return rounded;
		}

		/// <summary>
		/// Buckets a duration into the first range whose upper bound exceeds it. 7 gives "5:10", 0
		/// or any negative value gives "0:2", and 300 or more gives "300+".
		/// </summary>
		public static string GetTimeInterval(double seconds)
		{
			string result = null;
			
			int[] bounds = new int[] {0, 2, 5, 10, 30, 60, 120, 180, 240, 300};
			
			for (int i = 1; i < bounds.Length; ++i)
			{
				if (seconds < bounds[i])
				{
					result = string.Format("{0}:{1}", bounds[i - 1], bounds[i]);
					break;
				}
			}
			
			if (string.IsNullOrEmpty(result))
			{
				result = string.Format("{0}+", bounds[bounds.Length - 1]);
			}
			
			return result;
		}

		public static string GetNetworkType()
		{
			string networkType = null;

			switch(Zenmetor.Platform.Networking.connectionStatus)
			{
			case Zenmetor.Platform.Networking.InternetConnectionStatus.Offline:
				networkType = "Offline";
				break;
			case Zenmetor.Platform.Networking.InternetConnectionStatus.Unknown:
				networkType = "Unknown";
				break;
			case Zenmetor.Platform.Networking.InternetConnectionStatus.WWAN:
				networkType = "Cell";
				break;
			case Zenmetor.Platform.Networking.InternetConnectionStatus.WiFi:
				networkType = "Wi-Fi";
				break;
			default:
				// Any other connection status reports its enum name.
				networkType = Zenmetor.Platform.Networking.connectionStatus.ToString();
				break;
			}
			return networkType;
		}

        public static string CreateClanId(ClanState clanState)
        {
            // A null clan state yields an empty id, which never equals a real name-based id.
            return clanState != null ? Calculator.CreateClanId(clanState.name, clanState.creation_time) : string.Empty;
        }

        public static string CreateClanId(string clanName, long creation_time)
        {
            // creation_time is milliseconds since the Unix epoch. The id is the clan name, a
            // colon, and that UTC instant as yyyyMMdd.
            var utc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var creator = utc.AddMilliseconds(creation_time);
            var dateStr = creator.ToString("yyyyMMdd");

            return clanName + ":" + dateStr;
        }

        public static void SetClanSeasonTrophies(string trophies)
        {
            Calculator.SetStringPlayerRefValue(CLAN_TROPHIES_IN_SEASON, trophies);
        }

        public static string GetClanTrophiesInSeason()
        {
            return Calculator.GetStringPlayerRefValue(CLAN_TROPHIES_IN_SEASON);
        }
		
        public static string GetMyClanIdOnWar()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.MY_CLAN_ID_ON_WAR);
        }

        public static string GetClanWarId()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_ID);
        }

        public static string GetClanWarOppClanId()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_CLAN_ID);
        }

        public static string GetClanWarOppClanName()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_CLAN_NAME);
        }

        public static string GetClanWarOppMap()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_MAP_ID);
        }

        public static string GetClanWarOppLvl()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_LVL);
        }
		
        public static string GetClanWarOppTtlBr()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_TTL_BR);
        }
		
        public static string GetClanWarOppPlcBr()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_PLC_BR);
        }

        public static string GetClanWarOppExp()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_EXP);
        }

        public static void SetClanWarOppTrophies(string trophies)
        {
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_TROPHIES, trophies);
        }

        public static string GetClanWarOppTrophies()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_TROPHIES);
        }
        
        public static string GetClanWarOppWWON()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_WWON);
        }

        public static string GetClanWarMyLastFightCoord()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_MY_LAST_FIGHT_COORD);
        }

        public static void SetClanWarMyLastFightCoord(Coord coord)
        {
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_MY_LAST_FIGHT_COORD, coord.ToString());
        }

        public static string GetClanWarMyLastFightOppTraps()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_MY_LAST_FIGHT_OPP_TRAPS);
        }

        /// <summary>
        /// Stores the trap levels of the opponent's activated traps. Empty trap ids are skipped,
        /// and a trap missing from the level dictionary counts as level 0.
        /// </summary>
        public static void SetClanWarMyLastFightOppTraps(Dictionary<string, int> trapsLevels, List<string> activated)
        {
            var activatedTraps = new List<TrapRef>();
            activated.ForEach(t => 
            {
                if(!string.IsNullOrEmpty(t))
                {
                    activatedTraps.Add(Env.play.reference.Get<TrapRef>(t));
                }
            });
            Func<TrapRef, int> GetLevel = trap => 
            {
                var result = 0;
                // TryGetValue leaves result at 0 when the trap id is absent.
                trapsLevels.TryGetValue(trap.id, out result);
                return result;
            };            
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_MY_LAST_FIGHT_OPP_TRAPS, Calculator.GetStringTrapsLevels(activatedTraps, GetLevel));
        }

        public static string GetClanWarMyLastFightCellBridges()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_MY_LAST_FIGHT_CELL_BRIDGES);
        }
		
        public static void SetClanWarMyLastFightCellBridges(int count)
        {
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_MY_LAST_FIGHT_CELL_BRIDGES, count.ToString());
        }

        public static string GetClanWarStartTime()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_START_TIME);
        }

        public static string GetClanWarEndTime()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_END_TIME);
        }

        public static string GetClanWarLeague()
        {
            return Calculator.GetStringPlayerRefValue(Calculator.CLAN_WAR_LEAGUE);
        }

        public static string GetMyPlayedTTLClanWars()
        {
            return Calculator.GetPlayerRefValue(Calculator.MY_PLAYED_TTL_CLAN_WARS_COUNT).ToString();
        }
	
        public static string GetMyPlayedConsClanWars()
        {
            return Calculator.GetPlayerRefValue(Calculator.MY_PLAYED_CONS_CLAN_WARS_COUNT).ToString(); 
        }

        /// <summary>
        /// Fills every clan war analytics key for a new war and advances the war counters. It does
        /// nothing unless the player is in a clan, a clan war season leaderboard exists, and the
        /// clan's war exists and has not ended.
        /// </summary>
        public static void StartClanWar(string newWarId)
        {
            if(!Env.clan.rules.IsInClan())
                return;

            var leaderboard = Env.leaderboards.GetCurrentEventLeaderboardinfo(EventType.ClanWarsSeasonEvent);
            if(leaderboard == null)
                return;
            var clanState = Env.clan.rules.GetClanState();
            var clanWarState = clanState.war;
            var warStats = clanState.warStats;               

            var isWarActive = (clanWarState == null || clanWarState.status == ClanWarStatus.Ended) ? false : true;
            if(!isWarActive)
                return;

            // The opponent's level comes from its experience through FindClanLevelByXp. That level
            // also supplies the total bridge count stored at the end.
            var opponentLevel = Env.clan.rules.FindClanLevelByXp(warStats.enemyClanXP, 1);
            Calculator.SetStringPlayerRefValue(Calculator.MY_CLAN_ID_ON_WAR, Calculator.CreateClanId(clanState));
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_ID, newWarId);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_CLAN_ID, Calculator.CreateClanId(clanWarState.enemyClanId, warStats.enemyClanCreationTime));
            // The opponent's name key is filled from the war's enemy clan id, which is also passed
            // as the name part of the opponent's clan id.
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_CLAN_NAME, clanWarState.enemyClanId);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_MAP_ID, clanWarState.clanWarFieldId);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_LVL, opponentLevel.level.ToString());
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_EXP, warStats.enemyClanXP.ToString());
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_WWON, warStats.enemyClanPlayedCW.ToString());
            // Resetting and then incrementing starts the turn counter at 1 for the war's opening
            // turn.
            Calculator.ResetPlayerRefValue(Calculator.TURNS_IN_CURRENT_CLAN_WAR);
            Calculator.IncreasePlayerRefValue(Calculator.TURNS_IN_CURRENT_CLAN_WAR);

            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_MY_LAST_FIGHT_COORD, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_MY_LAST_FIGHT_OPP_TRAPS, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_MY_LAST_FIGHT_CELL_BRIDGES, string.Empty);
             

            var timeSlot = GetSlotByClanWarEndTime(clanWarState.endTime);
            // The start time comes from the season time slot that finishes at the war's end. It
            // falls back to the current server time when no slot matches.
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_START_TIME, (timeSlot == null) ? Env.serverTime.UtcNow.ToString() :
                timeSlot.GetStartTimeForDate(clanWarState.endTime).ToString());
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_END_TIME, clanWarState.endTime.ToString());
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_LEAGUE, Env.leaderboards.GetCurrentEventTelbeToName(EventType.ClanWarsSeasonEvent));
		
            // Order matters. The clan change check may reset all counters, TTL and LAST_KNOWN then
            // count this war, and UpdateClanWarsCounter resets the streak if LAST_KNOWN no longer
            // matches the clan's played count. With LAST_KNOWN 4 and played 5 the streak
            // continues. With played 7 it drops to 0, LAST_KNOWN becomes 7, and CONS ends at 1.
            Calculator.CheckClanWarCounters(clanState);
            Calculator.IncreasePlayerRefValue(Calculator.MY_PLAYED_TTL_CLAN_WARS_COUNT);
            Calculator.IncreasePlayerRefValue(Calculator.LAST_KNOWN_PLAYED_CLAN_WARS_COUNT);
            Calculator.UpdateClanWarsCounter(clanState);
            Calculator.IncreasePlayerRefValue(Calculator.MY_PLAYED_CONS_CLAN_WARS_COUNT);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_TTL_BR, opponentLevel.maxBridgesCount.ToString());
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_PLC_BR, Env.clan.warRules.GetOpponentUsedBridgesCount().ToString());
        }

        public static void MakeTurnOnClanWar()
        {
            // Each call adds one turn to the counter that StartClanWar set to 1.
            Calculator.IncreasePlayerRefValue(Calculator.TURNS_IN_CURRENT_CLAN_WAR);
        }

        public static string GetTurnsOnClanWar()
        {
            return Calculator.GetPlayerRefValue(Calculator.TURNS_IN_CURRENT_CLAN_WAR).ToString();
        }

        /// <summary>
        /// When the clan id differs from the remembered one, for example after a clan change or on
        /// first run, the war counters restart and LAST_KNOWN is seeded from the clan's played-war
        /// count.
        /// </summary>
        public static void CheckClanWarCounters(ClanState clanState)
        {
            var clanId = Calculator.CreateClanId(clanState);
            var lastKnownClanId = Calculator.GetStringPlayerRefValue(Calculator.MY_LAST_KNOWN_CLAN_ID);
            
            if(!clanId.Equals(lastKnownClanId))
            {
                Calculator.ResetPlayerRefValue(Calculator.MY_PLAYED_TTL_CLAN_WARS_COUNT); 
                Calculator.ResetPlayerRefValue(Calculator.MY_PLAYED_CONS_CLAN_WARS_COUNT);            
                Calculator.ResetPlayerRefValue(Calculator.LAST_KNOWN_PLAYED_CLAN_WARS_COUNT);
                Calculator.IncreasePlayerRefValue(Calculator.LAST_KNOWN_PLAYED_CLAN_WARS_COUNT, (clanState == null) ? 0 : (int)clanState.playedCW);

                Calculator.SetStringPlayerRefValue(Calculator.MY_LAST_KNOWN_CLAN_ID, clanId);
            }
        }

        /// <summary>
        /// A null state, or a stored count different from the clan's played count, breaks the
        /// consecutive streak. LAST_KNOWN is then resynced to the clan's count, or left at 0 for
        /// null.
        /// </summary>
        public static void UpdateClanWarsCounter(ClanState clanState)
        {
            if(clanState == null || (Calculator.GetPlayerRefValue(Calculator.LAST_KNOWN_PLAYED_CLAN_WARS_COUNT) != clanState.playedCW))
            {
                Calculator.ResetPlayerRefValue(Calculator.MY_PLAYED_CONS_CLAN_WARS_COUNT);                
                Calculator.ResetPlayerRefValue(Calculator.LAST_KNOWN_PLAYED_CLAN_WARS_COUNT);
                if(clanState != null)
                    Calculator.IncreasePlayerRefValue(Calculator.LAST_KNOWN_PLAYED_CLAN_WARS_COUNT, (int)clanState.playedCW);
            }
        }

        /// <summary>
        /// Clears the per-war keys and the turn counter. The TTL, consecutive and last-known
        /// counters and the remembered clan id are kept, so streaks carry across wars.
        /// </summary>
        public static void FinishClanWar()
        {
            Calculator.SetStringPlayerRefValue(Calculator.MY_CLAN_ID_ON_WAR, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_ID, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_CLAN_ID, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_CLAN_NAME, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_MAP_ID, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_LVL, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_EXP, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_TROPHIES, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_WWON, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_MY_LAST_FIGHT_COORD, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_MY_LAST_FIGHT_OPP_TRAPS, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_MY_LAST_FIGHT_CELL_BRIDGES, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_START_TIME, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_END_TIME, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_LEAGUE, string.Empty);
            Calculator.ResetPlayerRefValue(Calculator.TURNS_IN_CURRENT_CLAN_WAR); 
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_TTL_BR, string.Empty);
            Calculator.SetStringPlayerRefValue(Calculator.CLAN_WAR_OPP_PLC_BR, string.Empty);
        }

        /// <summary>
        /// Returns empty when there is no war, it has ended, or its end time is not after now. It
        /// also returns empty when no season slot finishes at that end time.
        /// </summary>
        public static string GenerateClanWarId(ClanState state, DateTime now)
        {
            // return empty if war is not active or end (same way as analytics fields filling in method StartClanWar())
            if(state == null || state.war == null || state.war.status == ClanWarStatus.Ended || state.war.endTime <= now)
                return string.Empty;

            var slot = GetSlotByClanWarEndTime(state.war.endTime);
            // return empty if there is no time slot for war with endTime
            if(slot == null)
                return string.Empty;

            return Calculator.GenerateClanWarId(slot.startTime, state.war.endTime, state.name, state.creation_time);
        }

        public static string GenerateClanWarId(DateTime startTime, DateTime endTime, string clanName, long creationTime)
        {
            // Combines the slot start's hour and minute, the war end's day, month and year, and
            // the clan id, joined by underscores.
            return startTime.ToString("HHmm") + "_" + 
                   endTime.ToString("ddMMyyyy") + "_" + 
                   Calculator.CreateClanId(clanName, creationTime);
        }

        /// <summary>
        /// Finds the first slot of the current clan war season whose finish time on the end time's
        /// date equals the end time exactly. Returns null when no season event exists or no slot
        /// matches.
        /// </summary>
        private static ClanWarSeasonRef.TimeSlot GetSlotByClanWarEndTime(DateTime endTime)
        {
            ClanWarSeasonRef.TimeSlot slot = null;

            var eventRef = Env.leaderboards.GetCurrentEventRef<ClanWarSeasonRef>(EventType.ClanWarsSeasonEvent);
            if(eventRef != null)
            {
                slot = eventRef.slots.Find(s => s.GetFinishTimeForDate(endTime) == endTime);
            }
            
            return slot;
        }

		private static bool IsSpecialMission()
		{
			// True whenever OnGameplayStarted stored a non-empty special type for the last
			// mission.
			return !string.IsNullOrEmpty(PlayerPrefs.GetString(LAST_PLAYED_SPECIAL_MISSION_TYPE, string.Empty));
		}

        /// <summary>
        /// Produces four bracketed, comma-separated slots, one per effect type, holding the level
        /// of the last activated trap of that type with level above 0. Unmatched slots stay empty,
        /// so "[,3,,]" means only a one-time health change trap at level 3.
        /// </summary>
        public static string GetStringTrapsLevels(List<TrapRef> traps, Func<TrapRef, int> funcGetLevel)
        {
            string slowTime = string.Empty;
            string decreaseHp = string.Empty;
            string slowDrones = string.Empty;
            string increaseHp = string.Empty;
            foreach (var trap in traps)
            {
				int level = funcGetLevel(trap);
				if(level > 0)
				{
					// Only a trap's first effect decides which slot it fills.
					switch (trap.effects[0].type)
					{
						case GameplayEffectType.TimeDecrease:
			                slowDrones = level.ToString();
							break;

						case GameplayEffectType.PermanentHealthChange:
			                slowTime = level.ToString();
							break;

						case GameplayEffectType.OneTimeHealthChange:
							decreaseHp = level.ToString();
							break;

						case GameplayEffectType.DroneRestriction:
							increaseHp = level.ToString();
							break;
					}
				}
            }
            // Slot order is permanent health change, one-time health change, time decrease, drone
            // restriction.
            return string.Format("[{0},{1},{2},{3}]", slowTime, decreaseHp, slowDrones, increaseHp);
        }

		#region CALCULATORS / GETTERS

		private static void IncreasePlayerRefValue(string name)
		{
			IncreasePlayerRefValue(name, 1);
		}
		
		private static void IncreasePlayerRefValue(string name, int additionalValue)
		{
			// Missing keys count as 0, so a counter can be incremented without being initialised
			// first.
			int refValue = PlayerPrefs.GetInt(name, 0);
			PlayerPrefs.SetInt(name, refValue + additionalValue);
		}

		/// <summary>
		/// Float counterpart used when the added amount is a float. It reads and writes the key as
		/// a float.
		/// </summary>
		private static void IncreasePlayerRefValue(string name, float additionalValue)
		{
			float refValue = PlayerPrefs.GetFloat(name, 0f);
			PlayerPrefs.SetFloat(name, refValue + additionalValue);
		}
		
		/// <summary>
		/// Same prefix-plus-id layout that OnItemBought and ResetSessionParameters build with
		/// string concatenation.
		/// </summary>
		private static string GetPrefKey(string prefix, CurrencyRef currency)
		{
			return prefix + currency.id;
		}
		
		private static void IncreasePlayerRefValue(string prefix, CurrencyRef currency, int additionalValue)
		{
			string key = GetPrefKey(prefix, currency);
			int refValue = PlayerPrefs.GetInt(key, 0);
			PlayerPrefs.SetInt(key, refValue + additionalValue);
		}
		
		private static void ResetPlayerRefValue(string prefix, CurrencyRef currency)
		{
			PlayerPrefs.SetInt(GetPrefKey(prefix, currency), 0);
		}
		
		private static int GetPlayerRefValue(string prefix, CurrencyRef currency)
		{
			return PlayerPrefs.GetInt(GetPrefKey(prefix, currency), 0);
		}
		
		private static void ResetPlayerRefValue(string name)
		{
			PlayerPrefs.SetInt(name, 0);
		}
		
		private static int GetPlayerRefValue(string name)
		{
			return PlayerPrefs.GetInt(name, 0);
		}

		private static string GetStringPlayerRefValue(string name)
		{
			return PlayerPrefs.GetString(name, string.Empty);
		}

		private static void SetStringPlayerRefValue(string name, string value)
		{
			PlayerPrefs.SetString(name, value);
		}
		
		public static string GetRandomGUID()
		{
			// GUID text with hyphens removed: 32 hexadecimal characters.
			return System.Guid.NewGuid().ToString().Replace("-", string.Empty);
		}
		
		public static long GetLongValue(string name)
		{
			// Missing keys parse from "0". A stored value that is not a number makes long.Parse
			// throw.
			return long.Parse(PlayerPrefs.GetString(name, "0"));
		}
		
		private static void SetLongValue(string name, long value)
		{
			PlayerPrefs.SetString(name, value.ToString());
		}
		
		#endregion
	}
	
}
