/*
 * Decides when a player may start an invasion-event mission, either for free or for currency, and
 * charges energy and currency when one starts. It also checks mission results and grants the
 * rewards. All progress lives in the game state owned by PlayRules: the free-fight waiting index,
 * the purchase count, PVP wins during the invasion, the next-invasion-is-free flag, and the active
 * mission id with its start time. The current event's bot reference supplies the thresholds,
 * prices and timer lengths. Three watchdog timers reset these counters when FinishWatchdogForItem
 * receives their item. The expected order is FindFreeInvasion, then CanStartInvasionMission, then
 * StartInvasionMission, then FinishInvasionMission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class InvasionRules
    {
        protected readonly PlayRules _playRules;
        private readonly StoreRules _storeRules;
        protected readonly Zenmetor.ContractKiller3.Model.IReference _reference;

        public InvasionRules(PlayRules playRules, StoreRules storeRules, Zenmetor.ContractKiller3.Model.IReference reference)
        {
            _playRules = playRules;
            _storeRules = storeRules;
            _reference = reference;
        }

        /// <summary>
        /// Zeroes all three counters and removes the three reset timers, so the next event starts
        /// at the first free-fight threshold and the first price. The nextInvasionWillBeFree flag
        /// is left as it is.
        /// </summary>
        public void FinishInvasionEvent()
        {
            _playRules.gameState.freeInvasionWaitingIndex = 0;
            _playRules.gameState.purchasedInvasionCount = 0;
            _playRules.gameState.pvpDuringInvasionCount = 0;
            _playRules.RemoveWatchdogItems(_playRules.consts.idForFreeInvasionAfterPVPWinTimer);
            _playRules.RemoveWatchdogItems(_playRules.consts.idForFindInvasionCostTimer);
            _playRules.RemoveWatchdogItems(_playRules.consts.idForFreeInvasionStartTimer);
        }

        /// <summary>
        /// Only raises the free flag; it never charges energy. The global path consumes nothing
        /// here, and its timer starts only when the mission actually starts. The PVP path spends
        /// the wins at once through ConsumeFreeInvasion. With no active bot, nothing changes.
        /// </summary>
        protected void FindFreeInvasion(DateTime now)
        {
            var botRef = GetActiveInvasionBotRef();
            if (botRef == null)
                return;

            bool granted = false;
            // The global free start is tried first, so a free start granted by the timer does not
            // use up the collected PVP wins.
            if (CanPlayGlobalFreeInvasionMission())
            {
                granted = true;
            }
            else if (CanPlayFreeInvasionMission(botRef))
            {
                ConsumeFreeInvasion(now);
                granted = true;
            }

            if (granted) 
                _playRules.gameState.nextInvasionWillBeFree = true;
        }

        /// <summary>
        /// Clears the PVP win count and moves to the next free_fight threshold, so the following
        /// free invasion needs the next, possibly larger, number of wins. It starts the timer that
        /// later returns the index to zero.
        /// </summary>
        private void ConsumeFreeInvasion(DateTime now)
        {
            var botRef = GetActiveInvasionBotRef();
            if (botRef == null)
                return;

            _playRules.gameState.pvpDuringInvasionCount = 0;
            _playRules.gameState.freeInvasionWaitingIndex++;
            TryToStartWDForResetFreeInvasion(botRef, now);
        }

        protected void CancelFreeInvasion()
        {
            ResetFreeInvasionFlag();
        }

        private void ResetFreeInvasionFlag()
        {
            _playRules.gameState.nextInvasionWillBeFree = false;
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure is the status returned: bot, then
        /// energy, then the free flag (free starts only), then currency (paid starts only). A free
        /// start with the flag set succeeds even when the player cannot afford the price.
        /// </summary>
        public CanStartInvasionStatus CanStartInvasionMission(bool forCurrency)
        {
            var botRef = GetActiveInvasionBotRef();
            if (botRef == null)
                return CanStartInvasionStatus.NoActiveInvasionBot;
            
            if (!_playRules.CanConsumeEnergy(botRef.energy_cost))
                return CanStartInvasionStatus.NotEnoughEnergy;

            if (!forCurrency && !_playRules.gameState.nextInvasionWillBeFree)
                return CanStartInvasionStatus.NoFreeInvasions;

            var canPurchase = _playRules.HasEnoughCurrency(GetInvasionMissionStartCurrency(botRef), GetInvasionMissionStartPrice(botRef));
            if (forCurrency && !canPurchase)
                return CanStartInvasionStatus.NotEnoughCurrency;

            return CanStartInvasionStatus.CanStart;
        }

        /// <summary>
        /// True once the PVP wins counted since the last free invasion reach the current threshold.
        /// For example, 3 wins against a threshold of 2 gives true.
        /// </summary>
        public bool CanPlayFreeInvasionMission(Zenmetor.ContractKiller3.Model.InvasionBotRef botRef)
        {
            var pvpCountForFALStart = GetPVPWinsCountForFreeInvasion(botRef);
            return _playRules.gameState.pvpDuringInvasionCount >= pvpCountForFALStart;
        }
        
        /// <summary>
        /// A global free start is available whenever no start-timer watchdog item is pending. That
        /// holds before the first such start and again after its timer has fired.
        /// </summary>
        public bool CanPlayGlobalFreeInvasionMission()
        {
            var itemId = _playRules.consts.idForFreeInvasionStartTimer;
            var item = _playRules.GetWatchdogItem(itemId);
            return item == null;
        }

        /// <summary>
        /// The waiting index picks an entry from free_fight and is clamped to the last entry. With
        /// free_fight [2, 3, 5], index 0 gives 2 and index 4 gives 5.
        /// </summary>
        public int GetPVPWinsCountForFreeInvasion(Zenmetor.ContractKiller3.Model.InvasionBotRef botRef)
        {
            var freeFights = botRef.free_fight;
            var waitIndex = _playRules.gameState.freeInvasionWaitingIndex;
            if (waitIndex >= freeFights.Count)
                waitIndex = freeFights.Count -1;
            return botRef.free_fight[waitIndex];
        }

        /// <summary>
        /// The purchase count picks the price and is clamped to the last entry. With find_prices
        /// [0, 50, 100], count 1 gives 50 and count 7 gives 100.
        /// </summary>
        public int GetInvasionMissionStartPrice(Zenmetor.ContractKiller3.Model.InvasionBotRef botRef)
        {
            var pricesForStart = botRef.find_prices;
            var purchaseIndex = _playRules.gameState.purchasedInvasionCount;
            if (purchaseIndex >= pricesForStart.Count)
                purchaseIndex = pricesForStart.Count -1;
            return pricesForStart[purchaseIndex];
        }

        public string GetInvasionMissionStartCurrency(Zenmetor.ContractKiller3.Model.InvasionBotRef botRef)
        {
            return botRef.find_currency;
        }

        /// <summary>
        /// Picks one of the bot's missions at random, so repeated calls may return different ids.
        /// </summary>
        public Zenmetor.StringInterning.InternedString FindMissionForInvasionBot(Zenmetor.StringInterning.InternedString botID)
        {
            var botRef = _reference.Get<Zenmetor.ContractKiller3.Model.InvasionBotRef>(botID);
            var mission = botRef.missions.GetRandom();
            return mission.id;
        }

        /// <summary>
        /// Short room-set missions use the short-range match power, and every other room-set type
        /// uses long-range power. That power and the player's equipped base set determine the bot
        /// base upgrades.
        /// </summary>
        public UpgradesData GetInvasionBaseUpgradeDataByPower(string invasion_mission_id)
        {
            var missionRef = _reference.Get<MissionRef>((Zenmetor.StringInterning.InternedString)invasion_mission_id);
            var baseSet = _playRules.gameState.Inventory.GetEquippedBaseUnitSet();
            
            long power = 0;
            if (missionRef.mission_room_set_type == MissionRoomSetType.Short)
                power = _playRules.GetPowerForMatchShortRange();
            else
                power = _playRules.GetPowerForMatchLongRange();
            
            return _playRules.GetBotBaseUpgrades(power, baseSet);
        }

        /// <summary>
        /// The tier is derived from the upgrades first, because the parameter lookup is made for
        /// that tier. The result is cast to int, dropping any fraction.
        /// </summary>
        public int GetInvasionEnemyLevel(UpgradesData upgradesData)
        {
            var tier = InventoryUtils.GetBaseTier(_reference, upgradesData);
            return (int)InventoryUtils.GetBaseParameter(_reference, Model.UpgradeType.base_parameter_ai_level, tier, upgradesData);
        }

        public int GetInvasionSentryGunsLevel(UpgradesData upgradesData)
        {
            var tier = InventoryUtils.GetBaseTier(_reference, upgradesData);
            return (int)InventoryUtils.GetBaseParameter(_reference, Model.UpgradeType.base_parameter_sentry_gun_level, tier, upgradesData);
        }
        
        /// <summary>
        /// Takes the highest star count among the max-tier evolved weapons of the two types that
        /// fit the mission range, then subtracts one. Stars start at 1, so the result is never
        /// below 0. For example, a short mission with a 3-star assault weapon and no heavy weapon
        /// gives 2.
        /// </summary>
        public int GetInvasionRobotLevel(string invasion_mission_id)
        {
            var missionRef = _reference.Get<MissionRef>((Zenmetor.StringInterning.InternedString)invasion_mission_id);
            
            int maxStars = 1;
            if (missionRef.mission_room_set_type == MissionRoomSetType.Short)
            {
                var assault = InventoryUtils.GetMaxTierEvolvedWeaponOfType(_reference, WeaponType.Assault, _playRules.gameState.Inventory);
                var heavy = InventoryUtils.GetMaxTierEvolvedWeaponOfType(_reference, WeaponType.Heavy, _playRules.gameState.Inventory);
                
                if (assault != null)
                    maxStars = Math.Max(maxStars, (int)assault.stars);
                
                if (heavy != null)
                    maxStars = Math.Max(maxStars, (int)heavy.stars);
            }
            else
            {
                var sniper = InventoryUtils.GetMaxTierEvolvedWeaponOfType(_reference, WeaponType.Sniper, _playRules.gameState.Inventory);
                var energy = InventoryUtils.GetMaxTierEvolvedWeaponOfType(_reference, WeaponType.Energy, _playRules.gameState.Inventory);
                
                if (sniper != null)
                    maxStars = Math.Max(maxStars, (int)sniper.stars);
                
                if (energy != null)
                    maxStars = Math.Max(maxStars, (int)energy.stars);
            }

            return maxStars - 1;
        }

        /// <summary>
        /// Energy is charged on every start. A free start repeats FindFreeInvasion's priority: the
        /// global path starts the global timer, while the PVP path consumes again only if the
        /// threshold is met at this moment.
        /// </summary>
        public void ConsumeResourceForStartInvasionMission(bool forCurrency, DateTime consumeTime)
        {
            var botRef = GetActiveInvasionBotRef();
            _playRules.ConsumeEnergy(botRef.energy_cost, consumeTime);
            
            if (!forCurrency) //free
            {
                if (CanPlayGlobalFreeInvasionMission())
                {
                    TryToStartWDForResetGlobalFreeInvasion(botRef, consumeTime);
                }
                else if (CanPlayFreeInvasionMission(botRef))
                {
                    ConsumeFreeInvasion(consumeTime);
                }
            }
            else //pay
            {
                // Each charged start advances the purchase count, so the next start costs the next
                // find_prices entry. A zero price charges nothing and leaves the count unchanged,
                // so the same entry applies again.
                var price = GetInvasionMissionStartPrice(botRef);
                //price could be 0 -> make nothing
                if (price > 0)
                {
                    _playRules.ConsumeCurrency(GetInvasionMissionStartCurrency(botRef), price, false);
                    _playRules.gameState.purchasedInvasionCount ++;
                    // The price-reset timer starts only if none is pending, so later purchases do
                    // not push the reset further away.
                    TryToStartWDForResetPriceInvasion(botRef, consumeTime);
                }
            }
        }

        /// <summary>
        /// Stores the mission id and start time that IsMissionResultsValid relies on. The free flag
        /// is cleared only for free starts, so a paid start leaves an earned free start in place.
        /// </summary>
        protected void StartInvasionMission(string missionID, bool forCurrency, DateTime startTime)
        {
            ConsumeResourceForStartInvasionMission(forCurrency, startTime);
            
            _playRules.gameState.ActiveInvasionMissionID = missionID;
            _playRules.gameState.StartInvasionMissionTime = startTime;

            if (!forCurrency)
                ResetFreeInvasionFlag();
        }

        /// <summary>
        /// Rejects a result whose completion is not after the start, a win faster than
        /// minWinInvasionMissionTime, or too many kills for the time taken. For example, with 2 s
        /// per kill, 20 kills in 35 s needs 40 s and is rejected.
        /// </summary>
        public bool IsMissionResultsValid(MissionResult result, MissionStats stats, DateTime completeTime)
        {
            if (completeTime <= _playRules.gameState.StartInvasionMissionTime)
                return false;
            
            var mission_duration = completeTime - _playRules.gameState.StartInvasionMissionTime;
            if (result.win && mission_duration.TotalSeconds < _playRules.consts.minWinInvasionMissionTime)
                return false;
            
            var killed = stats.TotalKilledAmount();
            if (mission_duration.TotalSeconds < killed * _playRules.consts.minTimeForKillOneInvasionMission)
                return false;
            
            return true;
        }

        /// <summary>
        /// Event points are always granted. The bot's win reward is given only on a win when
        /// reward_id_win is set and found in the reference data. Clearing the active mission id
        /// marks that no invasion mission is running.
        /// </summary>
        protected void FinishInvasionMission(DateTime completeTime, bool win, int points, List<Zenmetor.ContractKiller3.Model.StoreItemRef> droppedStoreItems)
        {
            var botRef = GetActiveInvasionBotRef();
            _playRules.GiveEventRewards(points, win, false, completeTime);
            
            if (win && !string.IsNullOrEmpty((string)botRef.reward_id_win))
            {
                var rewardRef = _reference.Find<Model.RewardRef>(botRef.reward_id_win);
                if (rewardRef != null)
                {
                     _playRules.GiveReward(rewardRef, completeTime, EventSource.Invasion);
                }
            }
            
            foreach (var storeItem in droppedStoreItems)
            {
                _storeRules.AddStoreItemGeneric(storeItem, false, true, EventSource.Invasion);    
            }
            
            _playRules.gameState.ActiveInvasionMissionID = string.Empty;
        }

        /// <summary>
        /// Returns null when there is no current event or the event has no invasion bot.
        /// </summary>
        public Zenmetor.ContractKiller3.Model.InvasionBotRef GetActiveInvasionBotRef()
        {
            var eventRef = _playRules.GetCurrentEventRef();
            if (eventRef != null && eventRef.invasionBotRef != null)
                return eventRef.invasionBotRef;
            else
                return null;
        }

        /// <summary>
        /// A win earns the flat win_reward_points. A loss sums points for each enemy type killed,
        /// capped at max_lose_reward_points. For example, 3 rocketeers at 10 and 2 bosses at 50
        /// make 130, which a cap of 100 reduces to 100.
        /// </summary>
        public int GetInvasionEventRewardPoints(bool win, MissionStats stats)
        {
            var botRef = GetActiveInvasionBotRef();
            
            var score = 0;
            if (win)
            {
                score = botRef.win_reward_points;
            }
            else
            {
                score += botRef.lose_reward_points_per_rocketeer * stats.rocketeers;
                score += botRef.lose_reward_points_per_sniper * stats.snipers;
                score += botRef.lose_reward_points_per_recruit * stats.recruits;
                score += botRef.lose_reward_points_per_merc * stats.mercs;
                score += botRef.lose_reward_points_per_jugger *stats.juggers;
                score += botRef.lose_reward_points_per_armored *stats.armored;
                score += botRef.lose_reward_points_per_boss * stats.bosses;
                //safe
                if (score > botRef.max_lose_reward_points)
                    score = botRef.max_lose_reward_points;
            }
            return score;
        }
        
        /// <summary>
        /// While the timer is pending it is left alone, so the reset time counts from the first
        /// free invasion in the window.
        /// </summary>
        private void TryToStartWDForResetFreeInvasion(Zenmetor.ContractKiller3.Model.InvasionBotRef botRef, DateTime now)
        {
            var itemId = _playRules.consts.idForFreeInvasionAfterPVPWinTimer;
            var item = _playRules.GetWatchdogItem(itemId);
            if (item != null)
                return;

            var triggerTime = now.AddHours(botRef.time_to_reset_fight_index_in_hours);
            _playRules.AddWatchdogItem(itemId, triggerTime);
        }

        /// <summary>
        /// Resets only the waiting index; the PVP win count keeps its value.
        /// </summary>
        private void ResetFreeInvasionTimer()
        {
            _playRules.gameState.freeInvasionWaitingIndex = 0;
        }

        private void TryToStartWDForResetPriceInvasion(Zenmetor.ContractKiller3.Model.InvasionBotRef botRef, DateTime now)
        {
            var itemId = _playRules.consts.idForFindInvasionCostTimer;
            var item = _playRules.GetWatchdogItem(itemId);
            if (item != null)
                return;

            var triggerTime = now.AddHours(botRef.time_to_reset_price_index_in_hours);
            _playRules.AddWatchdogItem(itemId, triggerTime);        
        }

        private void ResetPriceInvasionTimer()
        {
            _playRules.gameState.purchasedInvasionCount = 0;
        }
        
        private void TryToStartWDForResetGlobalFreeInvasion(Zenmetor.ContractKiller3.Model.InvasionBotRef botRef, DateTime now)
        {
            var itemId = _playRules.consts.idForFreeInvasionStartTimer;
            var item = _playRules.GetWatchdogItem(itemId);
            if (item != null)
                return;

            var triggerTime = now.AddHours(botRef.time_to_give_free_in_hours);
            _playRules.AddWatchdogItem(itemId, triggerTime);
        }

        /// <summary>
        /// The global timer resets both the waiting index and the purchase count, so thresholds and
        /// prices both return to their first entries.
        /// </summary>
        private void ResetGlobalFreeInvasionTimer()
        {
            _playRules.gameState.freeInvasionWaitingIndex = 0;
            _playRules.gameState.purchasedInvasionCount = 0;
        }  
        
        /// <summary>
        /// Matches the item id against the three invasion timer ids and runs the matching reset.
        /// Items with any other id are ignored.
        /// </summary>
        public void FinishWatchdogForItem(WatchdogItem item)
        {
            if (item.Id == _playRules.consts.idForFreeInvasionAfterPVPWinTimer)
            {
                ResetFreeInvasionTimer();
                return;
            }
            
            if (item.Id == _playRules.consts.idForFindInvasionCostTimer)
            {
                ResetPriceInvasionTimer();
                return;
            }
            
            if (item.Id == _playRules.consts.idForFreeInvasionStartTimer)
            {
                ResetGlobalFreeInvasionTimer();
                return;
            }
        }
    }
}
