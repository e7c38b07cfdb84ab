/*
 * Lazily reads endless mode tuning values from the shared reference data, which it reaches through
 * the owning EndlessModeRules, and keeps each value after its first read. The per-floor scoring
 * table is built once into a dictionary keyed by floor, along with the highest floor it contains.
 * EndlessModeRules clamps floors to that maximum before looking up scoring. The constructor loads
 * nothing, so the reference data only has to be ready when a property is first read.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server {

  public class EndlessModeConsts {
    // references
    private EndlessModeRules _endlessModeRules;

    // cached references
    private Dictionary<int, EndlessFloorScoringRef> _scoringCache;
    /// <summary>
    /// Highest floor found in the scoring refs. It starts at 0 and is only set by CacheScoringData,
    /// so read it through maxFloorConfigured rather than directly.
    /// </summary>
    private int _maxFloorConfigured;
    private CommonValue<float> _maxWeaponTier;
    private CommonValue<int> _minimumCompletableFloor;
    private CommonValue<int> _maximumCompletableFloor;
    private CommonValue<int> _extraTiersToDie;
    private CommonValue<int> _firstFloorExtraLevels;
    private CommonValue<int> _secondFloorExtraLevels;
    private CommonValue<int> _thirdFloorExtraLevels;
    private CommonValue<int> _enemyMaxLevel;
    private CommonValue<List<string>> _unlockSkin;
    private CommonValue<int> _unlockCooldownPeriod;
    private CommonValue<float> _enemyBoostPerLevel;

    /* endless mode constants */
    public Dictionary<int, EndlessFloorScoringRef> scoringCache { get { if (_scoringCache == null) { CacheScoringData(); } return _scoringCache; } }
    public int maxFloorConfigured { get { if (_scoringCache == null) { CacheScoringData(); } return _maxFloorConfigured; } }
    /// <summary>
    /// Each getter below calls GetCommonValue only while its cached wrapper is still null, and
    /// returns the stored wrapper on later reads.
    /// </summary>
    public float maxWeaponTier { get { return _maxWeaponTier ?? (_maxWeaponTier = _reference.GetCommonValue<float>("endless_weapon_tier_max")); } }
    public int minimumCompletableFloor { get { return _minimumCompletableFloor ?? (_minimumCompletableFloor = _reference.GetCommonValue<int>("endless_floors_min")); } }
    public int maximumCompletableFloor { get { return _maximumCompletableFloor ?? (_maximumCompletableFloor = _reference.GetCommonValue<int>("endless_floors_max")); } }
    public int extraTiersToDie { get { return _extraTiersToDie ?? (_extraTiersToDie = _reference.GetCommonValue<int>("endless_extra_tiers_to_die")); } }
    public int firstFloorExtraLevels { get { return _firstFloorExtraLevels ?? (_firstFloorExtraLevels = _reference.GetCommonValue<int>("endless_first_floor_extra_levels")); } }
    public int secondFloorExtraLevels { get { return _secondFloorExtraLevels ?? (_secondFloorExtraLevels = _reference.GetCommonValue<int>("endless_second_floor_extra_levels")); } }
    public int thirdFloorExtraLevels { get { return _thirdFloorExtraLevels ?? (_thirdFloorExtraLevels = _reference.GetCommonValue<int>("endless_third_floor_extra_levels")); } }
    public int enemyMaxLevel { get { return _enemyMaxLevel ?? (_enemyMaxLevel = _reference.GetCommonValue<int>("endless_enemy_max_level")); } }
    public List<string> unlockSkins { get { return _unlockSkin ?? (_unlockSkin = _reference.GetCommonValue<List<string>>("endless_mode_early_unlock_skin")); } }
    /// <summary>
    /// Unlike the getters above, this one and enemyBoostPerLevel pass an explicit second argument
    /// to GetCommonValue: 60 here and 0.1 for the boost.
    /// </summary>
    public int unlockCooldownPeriod { get { return _unlockCooldownPeriod ?? (_unlockCooldownPeriod = _reference.GetCommonValue<int>("endless_mode_unlock_cooldown", 60)); } }
    public float enemyBoostPerLevel { get { return _enemyBoostPerLevel ?? (_enemyBoostPerLevel = _reference.GetCommonValue<float>("endless_mode_enemy_boost_per_level", 0.1f)); } }

    public EndlessModeConsts(EndlessModeRules endlessModeRules) {
      _endlessModeRules = endlessModeRules;
    }

    private void CacheScoringData() {
      List<EndlessFloorScoringRef> scoringRefs = _reference.GetAll<EndlessFloorScoringRef>();
      _scoringCache = new Dictionary<int, EndlessFloorScoringRef>();
      for (int i = 0; i < scoringRefs.Count; ++i) {
        EndlessFloorScoringRef item = scoringRefs[i];
        // The first ref for a floor wins and later duplicates are skipped. For refs on floors 1,
        // 2, 5 and 2 again, the cache holds three entries and the maximum becomes 5. With no refs,
        // the cache is empty and the maximum stays 0.
        if (_scoringCache.ContainsKey(item.floor))
          continue;

        _scoringCache.Add(item.floor, item);
        _maxFloorConfigured = Math.Max(_maxFloorConfigured, item.floor);
      }
    }

    /* references */
    private IReference _reference { get { return _endlessModeRules.reference; } }
  }
}
