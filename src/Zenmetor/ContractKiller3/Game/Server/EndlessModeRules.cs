/*
 * Applies endless mode rules on top of PlayRules: ticket purchase and unlocking, the cooldown
 * between runs, mission start and checkpoints, per-kill scoring, score validation and reward
 * drops. All lasting progress lives in the endless fields of PlayRules.gameState, and the
 * EndlessModeConsts helper reads its tuning through this class's reference. StartMission resets
 * the checkpoint counters. When a ticket is used, it charges the ticket and checkpoints straight
 * away at the ticket's floor, using that floor's stored best score. Later CheckPoint calls add
 * score, and ticket floors record their best, which is what makes those tickets purchasable.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Game.Server
{
  public class EndlessModeRules
  {
    // helper classes
    public EndlessModeConsts consts;

    // references
    protected readonly PlayRules _playRules;

    // cached references
    private EndlessModeRef _modeRef;

    public EndlessModeRules(PlayRules playRules) {
      _playRules = playRules;
      // The consts helper reads reference through this instance, so _playRules must be set before
      // any consts property is read.
      consts = new EndlessModeConsts(this);
    }

    /* references */
    public IReference reference { get { return _playRules.reference; } }

    public bool CanBuyTicket(TicketRef ticket) {
      if (ticket == null)
        return false;

      string ticketPriceCurrency = _playRules.GetCurrencyRules().GetEndlessModeTicketCurrency();
      // A ticket needs a recorded score above zero on its floor. In fast forward the currency
      // check is skipped, which matches BuyTicket charging nothing in that case.
      return ReachedTicketFloor(ticket.floor) && (_playRules.IsEndlessFastForward() || _playRules.HasEnoughCurrency(ticketPriceCurrency, ticket.price));
    }

    public bool ReachedTicketFloor(int floor) {
      long highScore;
      // A floor missing from the map leaves highScore at 0, so an unreached floor counts as not
      // reached.
      _playRules.gameState.endlessModeHiScorePerFloor.TryGetValue(floor, out highScore);
      return highScore > 0;
    }

    public void BuyTicket(TicketRef ticket) {
      if (_playRules.IsEndlessFastForward())
        return;

      string ticketPriceCurrency = _playRules.GetCurrencyRules().GetEndlessModeTicketCurrency();
      _playRules.ConsumeCurrency(ticketPriceCurrency, ticket.price, false);
    }

    public bool IsEarlyUnlockActive(DateTime now) {
      EndlessModeRef modeRef = GetModeRef();
      return modeRef.earlyUnlockEnd > now;
    }

    public bool IsModeAvailable(DateTime now) {
      // Once the early unlock window has passed, anyone may play. During the window, access is
      // still granted while already in endless mode, when no unlock skins are configured, or when
      // the equipped body skin is one of them.
      return !IsEarlyUnlockActive(now) ||
        _playRules.IsEndlessMode() ||
        consts.unlockSkins.Count == 0 ||
        consts.unlockSkins.Contains(_playRules.gameState.Inventory.GetEquippedBodySkin());
    }

    public DateTime GetEndlessModeLockEndTime() {
      // The cooldown is in minutes. With the default of 60, a checkpoint passed at time T locks
      // the mode until T plus one hour.
      TimeSpan elapsedLockedTime = TimeSpan.FromMinutes(_playRules.GetEndlessModeRules().GetUnlockCooldownPeriod());
      return _playRules.gameState.endlessModeCheckpointPassageTime + elapsedLockedTime;
    }

    public bool CanPlayNow(DateTime now) {
      if (!IsModeAvailable(now))
        return false;

      // Uses the same cooldown as GetEndlessModeLockEndTime. ResetCooldown sets the passage time
      // to default(DateTime), so the elapsed time then passes this check at once.
      TimeSpan elapsedLockedTime = TimeSpan.FromMinutes(_playRules.GetEndlessModeRules().GetUnlockCooldownPeriod());
      TimeSpan elapsedTime = now - _playRules.gameState.endlessModeCheckpointPassageTime;
      return elapsedTime >= elapsedLockedTime;
    }

    public string GetEndlessModeLeaderboardName() {
      EndlessModeRef modeRef = GetModeRef();
      return modeRef.leaderboardName;
    }

    public List<string> GetEndlessModeRewardsForParticipating(long scorePrev, long scoreCurrent, int rewardIndex) {
      EndlessModeRef modeRef = GetModeRef();
      List<string> rewards = new List<string>();
      _playRules.gameState.endlessModeCurrentRewardIndex = rewardIndex;
      foreach (ScoreRewardRef reward in modeRef.rewards){
        // Participation rewards fire for each threshold crossed in this run. A reward at 500 is
        // given when going from 400 to 600, but not from 500 to 600.
        if (reward.score > scorePrev && reward.score <= scoreCurrent){
          rewards.AddRange(_playRules.GenerateDrop(reward.drop_group).ConvertAll(s => s.id.ToString()));
        }
      }

      // Chase rewards are measured against the stored endlessModeHiScore, not scorePrev. The
      // result therefore depends on whether that high score was already raised to scoreCurrent
      // before this call.
      rewards.AddRange(GetChaseRewardsForScore(_playRules.gameState.endlessModeHiScore, scoreCurrent, modeRef.chaseItems));

      return rewards;
    }

    private List<string> GetChaseRewardsForScore(long oldScore, long newScore, ChaseItemsRef chaseItems) {
      List<string> rewards = new List<string>();

      // A score below the old best earns nothing. An equal score gets past this check, but every
      // reward then fails one of the checks below.
      if (newScore < oldScore) {
        return rewards;
      }

      // With an old best of 300 and a new score of 700, rewards at 200, 500 and 800 yield only the
      // 500 drop: 200 is skipped and 800 ends the loop.
      foreach (ScoreRewardRef reward in chaseItems.rewards) {
        long score = reward.score;

        // Score was not high enough last time to reach this reward value
        if (score <= oldScore) {
          continue;
        }

        // Score is not high enough this time to reach this reward value
        if (newScore < score) {
          break; // Rewards are sorted in ascending order, so having not met this requirement means no reward has been earned
        }
        rewards.AddRange(_playRules.GenerateDrop(reward.drop_group).ConvertAll(s => s.id.ToString()));
      }

      return rewards;
    }

    public EndlessModeRef GetModeRef() {
      if (_modeRef == null) {
        // The mode ref id comes from a reference setting with null as the fallback. The ref that
        // is found is cached for the life of this object.
        string refId = RefUtils.GetStringOrDefault(reference, "endless_mode_ref_id", null);
        _modeRef = reference.Find<EndlessModeRef>(refId);
      }
      return _modeRef;
    }

    public int GetUnlockCooldownPeriod() {
      return consts.unlockCooldownPeriod;
    }

    public bool IsEndlessMission(string missionID) {
      MissionRef mission = reference.Find<MissionRef>(missionID);
      return mission != null && mission.mission_type == MissionType.endless;
    }

    public void StartMission(string missionID, string ticketID, List<string> rewards, DateTime now, int endlessModeRewardIndex) {
      // Starting a mission that is already active does nothing, so a repeated call neither charges
      // a ticket again nor resets the checkpoint counters.
      if (_playRules.gameState.ActiveMissionID == missionID)
        return;

      _playRules.gameState.ActiveMissionID = missionID;
      _playRules.gameState.LastPlayedMissionID = missionID;
      _playRules.gameState.endlessModeScoreFromLastCheckpoint = 0;
      // Resetting the floor to 0 makes the ticket checkpoint below count as a new floor, as long
      // as the ticket floor is not 0.
      _playRules.gameState.endlessModeFloorFromLastCheckpoint = 0;

      string enmodeLeaderboard = GetEndlessModeLeaderboardName();
      // Switching to a different leaderboard clears the overall and per-floor high scores. This
      // locks tickets again until their floors are reached anew.
      if (_playRules.gameState.endlessModeLeaderboard != enmodeLeaderboard) {
        _playRules.gameState.endlessModeLeaderboard = enmodeLeaderboard;
        LeaderboardChanged();
      }

      if (!String.IsNullOrEmpty(ticketID)) {
        TicketRef ticket = _playRules.reference.Get<TicketRef>(ticketID);
        BuyTicket(ticket);

        long ticketHiScore;
        _playRules.gameState.endlessModeHiScorePerFloor.TryGetValue(ticket.floor, out ticketHiScore);

        // The run restarts at the ticket's floor with that floor's best score as its starting
        // score. updateTicketScore is false because that score is already the stored one.
        CheckPoint(ticketHiScore, ticket.floor, rewards, now, false, endlessModeRewardIndex);
      }
      else {
        _playRules.gameState.endlessModeCurrentRewardIndex = endlessModeRewardIndex;
      }
    }

    public void FinishMission() {
      _playRules.gameState.ActiveMissionID = null;
    }

    public void CheckPoint(long additionalScore, int floor, List<string> storeItems, DateTime now, bool updateTicketScore, int endlessModeRewardIndex) {
      // Score, items and passage time apply only when the floor differs from the last checkpoint.
      // Repeating a checkpoint on the same floor therefore neither adds score twice nor restarts
      // the cooldown.
      if (floor != _playRules.gameState.endlessModeFloorFromLastCheckpoint) {
        _playRules.GiveStoreItems(storeItems, EventSource.EndlessMode);
        _playRules.gameState.endlessModeScoreFromLastCheckpoint += additionalScore;
        _playRules.gameState.endlessModeFloorFromLastCheckpoint = floor;

        _playRules.gameState.endlessModeCheckpointPassageTime = now;
      }

      _playRules.gameState.endlessModeCurrentRewardIndex = endlessModeRewardIndex;

      long expeditionScore = _playRules.gameState.endlessModeScoreFromLastCheckpoint;
      if (expeditionScore > _playRules.gameState.endlessModeHiScore)
        _playRules.gameState.endlessModeHiScore = expeditionScore;

      // Only floors that have a ticket record a per-floor best; see UpdateTicketScore.
      if (updateTicketScore)
        UpdateTicketScore(floor, _playRules.gameState.endlessModeScoreFromLastCheckpoint);
    }

    public int CalculateEndlessFloorEnemyTier(int endlessFloorIndex) {
      PlayerWeaponRef weapon = InventoryUtils.GetMaxTierCloseRangeWeapon(reference, _playRules.gameState.Inventory);
      float currentWeaponTier = weapon.stars;

      // Determine the number of floors in a cycle for this tier according to the equation
      // numFloors = numFloorsMin + (numFloorsMax - numFloorsMin) * ((currentWeaponTier - 1)/ (maxWeaponTier - 1))
      float weaponTierPercentage = (currentWeaponTier - 1) / (consts.maxWeaponTier - 1);
      // Example: with a minimum of 3 floors, a maximum of 8, maxWeaponTier 5 and weapon tier 3,
      // the percentage is 0.5. That gives ceil(5 * 0.5 + 3) = 6 floors per cycle.
      int numberOfFloorsInCycle = (int) Math.Ceiling((consts.maximumCompletableFloor - consts.minimumCompletableFloor) * weaponTierPercentage + consts.minimumCompletableFloor);

      // Floors repeat in groups of three. Indexes 1, 4 and 7 take the first extra levels, 2, 5 and
      // 8 the second, and multiples of 3 the third.
      int floorExtraLevels = endlessFloorIndex % 3 == 1 ? consts.firstFloorExtraLevels : endlessFloorIndex % 3 == 2 ? consts.secondFloorExtraLevels : consts.thirdFloorExtraLevels;

      // Determine the enemy tier
      int enemyTier = (int) Math.Ceiling((float) (endlessFloorIndex - 1) / numberOfFloorsInCycle * (currentWeaponTier + consts.extraTiersToDie) * 10 + 1) + floorExtraLevels;

      // Example: floor index 4 with 6 floors per cycle, weapon tier 3 and 2 extra tiers to die
      // gives ceil(3 / 6 * 5 * 10 + 1) = 26, plus the first floor's extra levels.
      return enemyTier;
    }

    public EndlessFloorScoringRef GetScoringRefForCalculateScoreOnFloor(int floor) {
      floor = Math.Min(consts.maxFloorConfigured, floor); // limit floor to the maximun configured as all floors beyond that use the same config
      EndlessFloorScoringRef floorRef = null;
      // Returns null when the clamped floor has no entry.
      consts.scoringCache.TryGetValue(floor, out floorRef);
      return floorRef;
    }

    public int CalculateScoreForEndlessModeKill(int floor, int combo, bool isHeadshot, bool isConsumableShot) {
      EndlessFloorScoringRef floorRef = GetScoringRefForCalculateScoreOnFloor(floor);
      if (floorRef == null) {
        return 0;
      }

      // Bonuses add to the regular kill score. A headshot with a consumable earns all three
      // amounts, and the combo bonus is only looked up for a combo above 0.
      int value = floorRef.scoreForRegularKill;

      if (isHeadshot) {
        value += floorRef.scoreForHeadshotKill;
      }
      if (isConsumableShot) {
        value += floorRef.scoreForConsumableKill;
      }
      if (combo > 0) {
        int comboBonusVal = floorRef.GetComboBonus(combo);
        value += comboBonusVal;
      }
      return value;
    }

    public int GetMaxScoreValidationValueForFloor(int floor) {
      floor = Math.Min(consts.maxFloorConfigured, floor);
      EndlessFloorScoringRef floorRef = null;
      // Uses the same clamping as the scoring lookup. A floor with no entry gives a maximum of 0,
      // so any positive score on it fails validation.
      if (!consts.scoringCache.TryGetValue(floor, out floorRef)) {
        return 0;
      }
      return floorRef.maxScoreValidationValue;
    }

    public bool IsFloorScoreValid(int floor, int score) {
      int maxScore = GetMaxScoreValidationValueForFloor(floor);
      return score <= maxScore;
    }

    public bool IsCheckpointScoreDeltaValid(int lastFloor, int scoreDelta) {
      int maxCheckpointScore = 0;
      // A checkpoint delta may cover up to three floors, so the limit sums the maxima of lastFloor
      // and the two floors before it. For lastFloor 1, floors 0 and -1 add 0 unless they are
      // configured.
      for (int i = 0; i < 3; ++i) {
        maxCheckpointScore += GetMaxScoreValidationValueForFloor(lastFloor - i);
      }
      return scoreDelta <= maxCheckpointScore;
    }    

    public void ResetCooldown(int cost) {
      // Clearing the passage time to default(DateTime) ends the cooldown at once. The cost is then
      // charged in the reset currency.
      _playRules.gameState.endlessModeCheckpointPassageTime = default(DateTime);

      string ticketPriceCurrency = _playRules.GetCurrencyRules().GetEndlessModeResetCurrency();
      _playRules.ConsumeCurrency(ticketPriceCurrency, cost, false);
    }

    private void LeaderboardChanged() {
      _playRules.gameState.endlessModeHiScore = 0;
      _playRules.gameState.endlessModeHiScorePerFloor.Clear();
    }

    private void SaveHiScoreForFloor(int floor, long score) {
      long currentHiScore;
      _playRules.gameState.endlessModeHiScorePerFloor.TryGetValue(floor, out currentHiScore);

      // Only a higher score replaces the stored one, and a missing floor counts as 0.
      if (currentHiScore < score)
        _playRules.gameState.endlessModeHiScorePerFloor[floor] = score;
    }

    private void UpdateTicketScore(int floor, long score) {
      // A floor gets a stored best only if some ticket of the mode starts there; all other floors
      // are ignored.
      foreach(TicketRef ticket in GetModeRef().tickets){
        if (ticket.floor == floor){
          SaveHiScoreForFloor(floor, score);
          return;
        }
      }
    }
  }
}
