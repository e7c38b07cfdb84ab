/*
 * Shared string and number constants: mail subjects, push subjects, leaderboard names, parameter
 * keys and fuse limits. Because these are const, their values are compiled into every assembly
 * that reads them, so a change takes effect only after those assemblies are rebuilt.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public static class Consts
	{
		/// <summary>
		/// Mail subjects. A value can differ from its constant name, as with
		/// PVP_EVENT_LOST_DUEL_MAIL_SUBJECT, so trace a subject by its value.
		/// </summary>
		public const string CHALLENGE_ATTACKER_MAIL_SUBJECT = "Challenge_Attacker";
		public const string CHALLENGE_DEFENDER_MAIL_SUBJECT = "Challenge_Defender";
		public const string CHALLENGE_DEFENSE_BRAG_MAIL_SUBJECT = "ChallengeDefenseBrag";
		public const string ATTACK_MAIL_SUBJECT = "Attack";
		public const string DEFENSE_MAIL_SUBJECT = "Defense";
		public const string DEFENSE_BRAG_MAIL_SUBJECT = "DefenseBrag";
		public const string CURRENCY_MAIL_SUBJECT = "Currency";
		public const string CVAOFFER_MAIL_SUBJECT = "CVAOffer";
		public const string PVP_EVENT_FINISHED_MAIL_SUBJECT = "PVPEventFinished";
		public const string PVP_BRACKET_EVENT_FINISHED_MAIL_SUBJECT = "PVPBracketEventFinished";
		public const string PVP_EVENT_LOST_DUEL_MAIL_SUBJECT = "PVPEventLostDuelBody";
		public const string VIP_EVENT_REWARD_MAIL_SUBJECT = "VIPEventReward";
		public const string CLAN_WARS_SEASON_FINISHED_MAIL_SUBJECT = "ClanWarsSeasonFinished";
		/// <summary>
		/// Leaderboard names for players and clans.
		/// </summary>
		public const string LEADERBOARD_PREFIX = "TopScoreVP";
		public const string LEADERBOARD_CLAN = "ClanScoreVP";
		/// <summary>
		/// Prefix for base parameter ids, parallel to WeaponParameter.IdPrefix for weapons.
		/// </summary>
		public const string BASE_PARAMETER_ID_PREFIX = "base_parameter_";
		/// <summary>
		/// Keys of named parameters for endless mode, the initial drone parts, the tutorial drone
		/// and Facebook rewards.
		/// </summary>
		public const string ENDLESS_MODE_EARLY_UNLOCK_SKIN_PARAM = "endless_mode_early_unlock_skin";
		public const string ENDLESS_MODE_EARLY_UNLOCK_ICON_PARAM = "endless_mode_early_unlock_icon";
		public const string ENDLESS_MODE_REF_PARAM = "endless_mode_ref_id";
		public const string INITIAL_DRONE_PARTS_PARAM = "initial_drone_parts";
		public const string TUTORIAL_DRONE_ID_PARAM = "tutorial_drone_id";
		public const string FACEBOOK_LOGIN_REWARD_ID_PARAM = "facebook_login_reward";
		public const string FACEBOOK_INVITE_REWARD_ID_PARAM = "facebook_invite_reward";
		/// <summary>
		/// Caps on how many items can be fused into a weapon, 8, or into a drone, 4.
		/// </summary>
		public const int FUSE_ITEMS_FOR_WEAPON_COUNT_MAX = 8;
		public const int FUSE_ITEMS_FOR_DRONE_COUNT_MAX = 4;
		/// <summary>
		/// Conversion ids for support drone missions and their rewards.
		/// </summary>
		public const string CONVERSION_SUPPORT_DRONE_MISSION = "support_drone_mission";
		public const string CONVERSION_REWARDS_SUPPORT_DRONE_MISSION = "rewards_for_support_drone_mission";
		/// <summary>
		/// Suffix string; appending it to "x" gives "x_clan_event".
		/// </summary>
		public const string CLAN_EVENT_POSTFIX = "_clan_event";
		/// <summary>
		/// More parameter keys: tutorial fuse item, free CVA offer, default body skin, contribution
		/// reset prices and trap deactivation config.
		/// </summary>
		public const string TUTORIAL_FUSE_WEAPON_ID = "fuse_item_to_use_in_tutorial";
		public const string FREE_ITEMS_CVA_OFFER_ID = "free_items_cva_offer_id";
		public const string DEFAULT_PLAYER_BODY_SKIN = "default_player_body_skin_id";
		public const string CLAN_CONTRIBUTION_RESET_PRICES_PARAM = "contribution_daily_limit_reset_prices";
		public const string CLAN_WARS_TRAPS_DEACTIVATION_CONFIG_PARAM = "clan_wars_deactivation_config";
		/// <summary>
		/// Clan war mail subjects.
		/// </summary>
		public const string CLAN_WARS_ATTACKER_MAIL_SUBJECT = "ClanWars_Attacker";
		public const string CLAN_WARS_DEFENDER_MAIL_SUBJECT = "ClanWars_Defender";
		public const string CLAN_WARS_DEFENSE_BRAG_MAIL_SUBJECT = "ClanWarsDefenseBrag";
		/// <summary>
		/// Push subjects. Every value from here down to CLAN_MEMBER_CONTRIBUTED_SUBJECT ends in
		/// Push, including those whose constant names lack PUSH, and no mail subject above does.
		/// </summary>
		public const string CHALLENGE_PUSH_SUBJECT = "Challenge_Push";
		public const string CLAN_WARS_START_FIGHT_PUSH_SUBJECT = "ClanWars_startFight_Push";
		public const string CLAN_WARS_FINISH_FIGHT_PUSH_SUBJECT = "ClanWars_finishFight_Push";
		public const string CLAN_BASE_PUSH_SUBJECT = "ClanBase_Push";
		public const string CLAN_BASE_SETUP_UPDATE_PUSH_SUBJECT = "ClanBaseSetup_Setup_Push";
		public const string CLAN_BASE_ASSIGN_NEW_DEFENDER_PUSH_SUBJECT = "ClanBase_AssignNewDefenderPush";
		public const string CLAN_ACTIVE_WAR_SLOTS_CHANGED_PUSH_SUBJECT = "ClanBase_activeSlotsChanged_Push";
		public const string CLAN_SCHEDULING_WAR_SLOTS_PUSH_SUBJECT = "ClanBase_schedulingSlots_Push";
		public const string CLAN_LEAVE_SUBJECT = "ClanLeave_Push";
		public const string CLAN_JOIN_SUBJECT = "ClanJoin_Push";
		public const string CLAN_MEMBER_CHANGED_SUBJECT = "ClanMemberChanged_Push";
		public const string CLAN_ATTRIBUTES_CHANGED_SUBJECT = "ClanAttributesChanged_Push";
		public const string CLAN_MEMBER_NICKNAME_CHANGED_SUBJECT = "ClanMemberNicknameChanged_Push";
		public const string CLAN_MEMEBER_TRAPS_CHANGED_PUSH_SUBJECT = "ClanMemberTrapsUpdate_Push";
		public const string CLAN_INVENTORY_CHANGED_SUBJECT = "ClanInventoryChanged_Push";
		public const string CLAN_INVENTORY_CRAFT_SUBJECT = "ClanInventoryCraft_Push";
		public const string CLAN_MAP_CHANGED_SUBJECT = "ClanMapChanged_Push";
		public const string CLAN_MEMBER_CONTRIBUTED_SUBJECT = "ClanMemberContributed_Push";
		/// <summary>
		/// Parameter key for the default clan wars field.
		/// </summary>
		public const string CLAN_WARS_DEFAULT_FIELD_PARAM = "clan_wars_default_field";
	}
}
