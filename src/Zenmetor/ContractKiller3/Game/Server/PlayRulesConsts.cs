/*
 * Exposes tunable game rules as typed read-only properties, each backed by a common value in the
 * reference data and a fallback passed alongside its key. Every property uses the same lazy
 * pattern. On first read it asks the IReference for a CommonValue of the right type, stores that
 * object in its private field, and converts it to the plain type. Later reads reuse the stored
 * object and skip the lookup. The reference given to the constructor serves every lookup, so it
 * must be usable before any property is read.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class PlayRulesConsts
    {
        /// <summary>
        /// Only keeps the reference and fetches nothing here, so construction is cheap and each
        /// lookup happens on first access to its property.
        /// </summary>
        public PlayRulesConsts(IReference reference)
        {
            _reference = reference;
        }

        /// <summary>
        /// Cache slots for the lazily fetched values. Each starts null, and a null slot is what
        /// makes its property call GetCommonValue; once filled, the slot is returned as is on later
        /// reads.
        /// </summary>
        private CommonValue<bool> _enableSequentialWeaponEvolution;
        private CommonValue<string> _eliteTierRequirementsUnlockMission;

        private CommonValue<int> _syncPVPMatchBP;
        private CommonValue<int> _syncPVPMatchHeadshotBP;

        private CommonValue<int> _nickNameLengthMax;
        private CommonValue<int> _nickNameLengthMin;
        private CommonValue<int> _clanNameLengthMax;
        private CommonValue<int> _clanNameLengthMin;
        private CommonValue<int> _clanDescriptionLengthMax;
        private CommonValue<int> _clanMessageOfTheDayLengthMax;
        private CommonValue<int> _clanMembersCountMax;
        private CommonValue<int> _clanDefaultLevelRestriction;
        private CommonValue<int> _clanDefaultVPRestriction;
        private CommonValue<int> _minutesForLockChangingWarSlots;
        private CommonValue<int> _minutesForLockChangingSchedulingWarSlots;
        private CommonValue<int> _minutesForLockJoinInClan;
        private CommonValue<int> _chatMessageLengthMax;

        private CommonValue<float> _energyMMMultiplayer;
        private CommonValue<float> _heavyMMMultiplayer;

        private CommonValue<int> _endlessModeTimeUnlockCost;

        private CommonValue<int> _challengeEnergyCost;
        private CommonValue<int> _challengePerDay;
        private CommonValue<int> _challengeRefreshHoursOffset;

        private CommonValue<string> _trapIconPrefab;
        private CommonValue<long> _prizedRateMeValue;
        private CommonValue<int> _cacheCleanInterval;

        private CommonValue<int> _minWinInvasionMissionTime;
        private CommonValue<float> _minTimeForKillOneInvasionMission;

        private CommonValue<string> _idForFindInvasionCostTimer;
        private CommonValue<string> _idForFreeInvasionAfterPVPWinTimer;
        private CommonValue<string> _idForFreeInvasionStartTimer;

        private IReference _reference;

        /// <summary>
        /// In the pattern shared by all properties, ?? returns the cached CommonValue when the
        /// field is set. Otherwise the assignment stores the result of GetCommonValue and yields
        /// it, and the cast converts the CommonValue to the property type. Here the fallback given
        /// with the key is true.
        /// </summary>
        public bool enableSequentialWeaponEvolution
          => (bool)(_enableSequentialWeaponEvolution
                ?? (_enableSequentialWeaponEvolution = _reference.GetCommonValue<bool>("enable_sequential_weapon_evolution", true)));

        /// <summary>
        /// String value; the mission id passed with the key is its fallback.
        /// </summary>
        public string EliteTierRequirementsUnlockMission
          => (string)(_eliteTierRequirementsUnlockMission
                ?? (_eliteTierRequirementsUnlockMission = _reference.GetCommonValue<string>("elite_tier_requirements_unlock_mission", "Mission_128")));

        /// <summary>
        /// The normal and headshot rewards use separate keys with fallbacks of 200 and 300, so
        /// either can be tuned on its own.
        /// </summary>
        public int SyncPVPMatchBP
          => (int)(_syncPVPMatchBP
                ?? (_syncPVPMatchBP = _reference.GetCommonValue<int>("spvp_bp_reward", 200)));

        public int SyncPVPMatchHeadshotBP
          => (int)(_syncPVPMatchHeadshotBP
                ?? (_syncPVPMatchHeadshotBP = _reference.GetCommonValue<int>("spvp_headshot_bp_reward", 300)));

        /// <summary>
        /// Paired with NickNameLengthMin, so the fallbacks give a range of 4 to 14. The two keys
        /// are read independently, and nothing here checks that the minimum stays at or below the
        /// maximum.
        /// </summary>
        public int NickNameLengthMax
          => (int)(_nickNameLengthMax
                ?? (_nickNameLengthMax = _reference.GetCommonValue<int>("nick_name_length_max", 14)));

        public int NickNameLengthMin
          => (int)(_nickNameLengthMin
                ?? (_nickNameLengthMin = _reference.GetCommonValue<int>("nick_name_length_min", 4)));

        public int ClanNameLengthMax
          => (int)(_clanNameLengthMax
                ?? (_clanNameLengthMax = _reference.GetCommonValue<int>("clan_name_length_max", 20)));

        public int ClanNameLengthMin
          => (int)(_clanNameLengthMin
                ?? (_clanNameLengthMin = _reference.GetCommonValue<int>("clan_name_length_min", 4)));

        public int ClanDescriptionLengthMax
          => (int)(_clanDescriptionLengthMax
                ?? (_clanDescriptionLengthMax = _reference.GetCommonValue<int>("clan_description_length_max", 100)));

        public int ClanMessageOfTheDayLengthMax
          => (int)(_clanMessageOfTheDayLengthMax
                ?? (_clanMessageOfTheDayLengthMax = _reference.GetCommonValue<int>("clan_description_length_max", 100)));

        public int ClanMembersCountMax
          => (int)(_clanMembersCountMax
                ?? (_clanMembersCountMax = _reference.GetCommonValue<int>("maxMembersCountInClan", 15)));

        public int ClanDefaultLevelRestriction
          => (int)(_clanDefaultLevelRestriction
                ?? (_clanDefaultLevelRestriction = _reference.GetCommonValue<int>("clanDefaultLevelRestriction", 2)));

        public int ClanDefaultVPRestriction
          => (int)(_clanDefaultVPRestriction
                ?? (_clanDefaultVPRestriction = _reference.GetCommonValue<int>("clanDefaultVPRestriction", 6)));

        /// <summary>
        /// Lock durations are in minutes; each of the two war-slot locks has its own key with a
        /// fallback of 10.
        /// </summary>
        public int MinutesForLockChangingWarSlots
          => (int)(_minutesForLockChangingWarSlots
                ?? (_minutesForLockChangingWarSlots = _reference.GetCommonValue<int>("minutes_for_lock_changing_war_slots", 10)));

        public int MinutesForLockChangingSchedulingWarSlots
          => (int)(_minutesForLockChangingSchedulingWarSlots
                ?? (_minutesForLockChangingSchedulingWarSlots = _reference.GetCommonValue<int>("minutes_for_lock_changing_scheduling_war_slots", 10)));

        /// <summary>
        /// The fallback of 1440 minutes equals 24 hours (1440 / 60).
        /// </summary>
        public int MinutesForLockJoinInClan
          => (int)(_minutesForLockJoinInClan
                ?? (_minutesForLockJoinInClan = _reference.GetCommonValue<int>("minutes_for_lock_join_in_clan", 1440)));

        public int ChatMessageLengthMax
          => (int)(_chatMessageLengthMax
                ?? (_chatMessageLengthMax = _reference.GetCommonValue<int>("chat_message_length_max", 150)));

        /// <summary>
        /// Float multipliers with a fallback of 1f, which leaves a value unchanged when it is
        /// multiplied.
        /// </summary>
        public float energyMMMultiplayer
          => (float)(_energyMMMultiplayer
                ?? (_energyMMMultiplayer = _reference.GetCommonValue<float>("energyMMMultiplayer", 1f)));

        public float heavyMMMultiplayer
          => (float)(_heavyMMMultiplayer
                ?? (_heavyMMMultiplayer = _reference.GetCommonValue<float>("heavyMMMultiplayer", 1f)));

        public int getEndlessModeTimeUnlock
          => (int)(_endlessModeTimeUnlockCost
                ?? (_endlessModeTimeUnlockCost = _reference.GetCommonValue<int>("endless_mode_time_unlock_price", 10)));

        /// <summary>
        /// Challenge settings fall back to a cost of 1 and 20 challenges per day, and the refresh
        /// offset falls back to 0 hours.
        /// </summary>
        public int challengeEnergyCost
          => (int)(_challengeEnergyCost
                ?? (_challengeEnergyCost = _reference.GetCommonValue<int>("challenge_energy_cost", 1)));

        public int challengePerDay
          => (int)(_challengePerDay
                ?? (_challengePerDay = _reference.GetCommonValue<int>("challenge_per_day", 20)));

        public int challengeRefreshHoursOffset
          => (int)(_challengeRefreshHoursOffset
                ?? (_challengeRefreshHoursOffset = _reference.GetCommonValue<int>("challenge_refresh_hours_offset", 0)));

        public string trapIconPrefab
          => (string)(_trapIconPrefab
                ?? (_trapIconPrefab = _reference.GetCommonValue<string>("trap_store_icon_prefab", string.Empty)));

        /// <summary>
        /// The only property fetched as a long; its fallback is 0L.
        /// </summary>
        public long prizedRateMeValue
          => (long)(_prizedRateMeValue
                ?? (_prizedRateMeValue = _reference.GetCommonValue<long>("prized_rate_me_value", 0L)));

        /// <summary>
        /// Fetched and cached as an int with a fallback of 30, then widened to long by the
        /// property's return type, so 30 comes back as 30L.
        /// </summary>
        public long cacheCleanInterval
          => (int)(_cacheCleanInterval
                ?? (_cacheCleanInterval = _reference.GetCommonValue<int>("cache_clean_interval", 30)));

        /// <summary>
        /// Invasion timing thresholds are an int with a fallback of 10 and a float per-kill time
        /// with a fallback of 2f.
        /// </summary>
        public int minWinInvasionMissionTime
          => (int)(_minWinInvasionMissionTime
               ?? (_minWinInvasionMissionTime = _reference.GetCommonValue<int>("min_win_invasion_mission_time", 10)));

        public float minTimeForKillOneInvasionMission
          => (float)(_minTimeForKillOneInvasionMission
                ?? (_minTimeForKillOneInvasionMission = _reference.GetCommonValue<float>("min_time_for_kill_one_invasion_mission", 2f)));

        /// <summary>
        /// Three timer ids whose fallbacks are their key names without the id_for_ prefix; for
        /// example, id_for_find_invasion_cost_timer falls back to find_invasion_cost_timer.
        /// </summary>
        public string idForFindInvasionCostTimer
          => (string)(_idForFindInvasionCostTimer
                ?? (_idForFindInvasionCostTimer = _reference.GetCommonValue<string>("id_for_find_invasion_cost_timer", "find_invasion_cost_timer")));

        public string idForFreeInvasionAfterPVPWinTimer
          => (string)(_idForFreeInvasionAfterPVPWinTimer
                ?? (_idForFreeInvasionAfterPVPWinTimer = _reference.GetCommonValue<string>("id_for_free_invasion_after_pvp_win_timer", "free_invasion_after_pvp_win_timer")));

        public string idForFreeInvasionStartTimer
          => (string)(_idForFreeInvasionStartTimer
                ?? (_idForFreeInvasionStartTimer = _reference.GetCommonValue<string>("id_for_free_invasion_start_timer", "free_invasion_start_timer")));
    }
}
