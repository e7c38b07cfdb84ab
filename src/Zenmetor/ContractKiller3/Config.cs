/*
 * Central constants for the game: relative asset paths for prefabs, inline icon tags, drag
 * sensitivity, item category ids, and several numeric limits and defaults.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class Config
    {


        // prefab paths
        public const string SHADOW_BLOBS_PREFAB_PATH = "Effects/Prefabs/ShadowBlobs";
        public const string QUALITY_SETTINGS_PATH = "Utils/Prefabs/QualitySettings";

        //Gui prefab paths
        public const string CATEGORY_PLATE_PATH = "GUI/Menu/Prefabs/CategoryPlate";
        public const string BANK_PLATE_PATH = "GUI/Common/Prefabs/BankPlate";
        public const string IAP_PURCHASE_REWARD_PLATE_PATH = "GUI/Common/Prefabs/IAPPurchaseRewardPlate";
        public const string BANK_SUBSCRIPTION_PLATE_PATH = "GUI/Common/Prefabs/BankSubscriptionPlate";
        public const string WEAPON_PLATE_MATCHUP_SCREEN_PATH = "GUI/Menu/Prefabs/WeaponPlateMatchup";
        public const string MISSION_OBJECT_TAG_PREFAB_PATH = "GUI/HUD/Prefabs/MissionObjectTag";
        public const string ENEMIES_RAGDOLL_PATH = "Units/Prefabs/RagDoll";
        public const string ENEMIES_RAGDOLL_PATH_FOR_PLAYER_CARCASS = "Units/Prefabs/RagDollPlayer";
        public const string ENEMIES_CORPSE_PREFAB_PATH = "Units/Prefabs/CommonCorpse";
        public const string WEAPON_TYPE_ICONS_PATH = "GUI/Menu/Prefabs/WeaponTypeIcons";
        public const string ALTERNATE_WEAPON_TYPE_ICONS_PATH = "GUI/Menu/Prefabs/AlternateWeaponTypeIcons";
        public const string CHALLENGE_ATTACK_LOG_PLATE_PATH = "GUI/Menu/Prefabs/Social/ChallengeAttackLogPlate";
        public const string CHALLENGE_DEFENSE_LOG_PLATE_PATH = "GUI/Menu/Prefabs/Social/ChallengeDefenseLogPlate";
        public const string ATTACK_LOG_PLATE_PATH = "GUI/Menu/Prefabs/Social/AttackLogPlate";
        public const string DEFENSE_LOG_PLATE_PATH = "GUI/Menu/Prefabs/Social/DefenseLogPlate";
        /// <summary>
        /// Seven constants in this block hold this same path string. Each is a separate const, so
        /// editing one does not change the others.
        /// </summary>
        public const string LEADERBOARD_PLATE_SOCIAL_PATH = "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding";
        public const string CLAN_LEADERBOARD_PLATE_SOCIAL_PATH = "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding";
        public const string ENDLESS_MODE_LEADERBOARD_PLATE_SOCIAL_PATH = "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding";
        public const string CLAN_WAR_LOG_PLATE_PATH = "GUI/Menu/Prefabs/Social/ClanWarLogPlate";
        public const string CLAN_WAR_OVERVIEW_LOG_PLATE_PATH = "GUI/Menu/Prefabs/Clan/ClanWarOverviewLogPlate";
        public const string PVP_EVENT_LEADERBOARD_PLATE_PATH = "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding";
        public const string CLANSEASON_EVENT_LEADERBOARD_PLATE_PATH = "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding";
        public const string MISSION_NODE_MARKER_PATH = "GUI/Menu/Prefabs/MissionNodeMarker";
        public const string LEADERBOARD_PLATE_PVP_LANDING_PATH = "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding";
        public const string CLAN_LEADERBOARD_PLATE_PVP_LANDING_PATH = "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding";

        /// <summary>
        /// Const strings and numbers are compiled into every assembly that reads them, so a changed
        /// value only takes effect in code that is recompiled.
        /// </summary>
        public const string SC_ICON_CODE = "<sc>";
        public const string HC_ICON_CODE = "<hc>";

        /// <summary>
        /// Uses static readonly because const cannot hold a struct such as Vector2.
        /// </summary>
        public static readonly Vector2 DragSensitivity = new Vector2(0.5f, 0.5f);

        // item category id's

        public static string EQUIPMENT_CATEGORY_ID = "consumables";
        /// <summary>
        /// These category ids are mutable static fields rather than consts, so they can be
        /// reassigned at runtime and every use reads the current value.
        /// </summary>
        public static string KNIVES_CATEGORY_ID = "knives";
        public static string GRENADES_CATEGORY_ID = "grenades";
        public static string ROCKETS_CATEGORY_ID = "rockets";
        public static string MEDKITS_CATEGORY_ID = "medkits";
        public static string ARMOR_CATEGORY_ID = "armor";

        // general
        public const float WEAPON_WHEEL_SLO_MO_TIMESCALE = 0.2f;
        public const float WEAPON_MAX_RANGE = 1000f;

        public const int MAX_NAME_LENGTH = 14;
        public const int UI_MAX_NAME_LENGTH = 16;

        public const string DEFAULT_LOCALE = "en";

    }
}
