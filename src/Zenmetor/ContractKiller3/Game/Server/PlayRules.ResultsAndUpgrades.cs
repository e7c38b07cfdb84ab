/*
 * Player-progress rules for play outside battle: settling mission, duel and synced PvP results,
 * event points and rewards, energy, weapon and base upgrades, purchases and leaderboard state, all
 * written into the shared gameState and looked up in reference data. Mission and duel finishing
 * feed the shared reward path (GiveReward, GiveEventRewards, store items through _storeRules), so
 * a result also updates event score, experience and currencies. Timed upgrades are either applied
 * at once or parked as watchdog items whose ids encode what they stand for. FinishWatchdogForItem
 * later decodes those ids and applies the upgrade, comparing power before and after to notify
 * _callbackReceiver.
 */
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// @class PlayRules
    ///     Class that encapsulates all logic required for servicing Play (outside of a battle) requests
    public partial class PlayRules : IItemVendor
    {
        /// <summary>
        /// Returns the highest whole-star tier among owned evolved weapons of the given type, or 0
        /// if there are none. Stars are floored, so a weapon with 2.5 stars counts as tier 2.
        /// IsWeaponEvolved is only asked when the tier would raise the current maximum.
        /// </summary>
        public virtual int GetMaxEvolvedWeaponTier(WeaponType weaponType)
        {
            int maxTier = 0;
            List<string> weaponIds = gameState.Inventory.GetAllWeapons();
            for (int i = 0; i < weaponIds.Count; i++)
            {
                string weaponId = weaponIds[i];
                PlayerWeaponRef weapon = reference.Get<PlayerWeaponRef>(weaponId);
                int tier = (int)Math.Floor(weapon.stars);
                if (weapon.typeRef.weapon_type == weaponType && tier > maxTier)
                {
                    if(IsWeaponEvolved(weaponId))
                        maxTier = tier;
                }
            }

            return maxTier;
        }

        /// <summary>
        /// An upgrade is available only when it is neither already purchased nor locked.
        /// </summary>
        public bool IsUpgradeAvailable(string item_id, string upgrade_id)
        {
            return !IsUpgradePurchaised(item_id, upgrade_id) && !IsUpgradeLocked(item_id, upgrade_id);
        }

        /// <summary>
        /// Settles the active mission and then clears ActiveMissionID. The id is read before the
        /// clear, so the private overload still receives it.
        /// </summary>
        public void FinishMission(bool win, bool offerVideoAvailable, DateTime completeTime, string rewardId, List<StoreItemRef> droppedStoreItems)
        {
            FinishMission(win, offerVideoAvailable, completeTime, gameState.ActiveMissionID, rewardId, droppedStoreItems);
            gameState.ActiveMissionID = null;
        }

        /// <summary>
        /// Applies all results of a mission. A win records completion and checks for offers and VIP
        /// events. PvP bot missions also count a PvP result and event points whether won or lost.
        /// An optional reward, dropped store items and a video-offer watchdog follow.
        /// </summary>
        private void FinishMission(bool win, bool offerVideoAvailable, DateTime completeTime, string missionId, string rewardId, List<StoreItemRef> droppedStoreItems)
        {
            MissionRef mission = reference.Get<MissionRef>(missionId);
            if (win)
            {
                // PvP bot fights do not move the campaign's last-completed marker.
                if (!(mission is PVPWalledGardenBotRef))
                    gameState.PlayerData.LastMissionCompleted = mission.id;
                // Missions with a reset timer store their completion time so they can come back;
                // other missions go into the permanent completed set.
                if (mission.reset_timer > 0)
                    gameState.PlayerData.CompletedRepeatableMissions[mission.id] = completeTime;
                else
                    gameState.PlayerData.CompletedMissions.Add(mission.id);
                CheckForNewLimitedTimeOffersForMission(mission, completeTime);
                PlayRulesVIPEvent.CheckForVIPEventsForMission(this, mission, completeTime);
            }
            if (mission is PVPWalledGardenBotRef)
            {
                RegisterPVPResult(win);
                if(win && GetInvasionRules().GetActiveInvasionBotRef() != null)
                {
                    gameState.pvpDuringInvasionCount++;
                }

                GiveEventRewards(win, completeTime);
            }

            // An empty rewardId or one not found in reference data gives no reward and raises no
            // error, because Find is used instead of Get.
            if (!string.IsNullOrEmpty(rewardId))
            {
                RewardRef reward = reference.Find<RewardRef>(rewardId);
                if (reward != null)
                {
                    GiveReward(reward, completeTime, EventSource.Game);
                }
            }

            foreach(StoreItemRef item in droppedStoreItems)
            {
                _storeRules.AddStoreItemGeneric(item, false, true, EventSource.Game);
            }

            if (offerVideoAvailable)
            {
                CVAOfferRef offer = GetCVAOffer(win);
                if (offer != null)
                {
                    // The offer is tracked as a watchdog item that expires periodInHours after
                    // completion.
                    AddWatchdogItem(offer.id, completeTime.AddHours(offer.periodInHours));
                }
            }
        }

        /// <summary>
        /// Works out the event points for this result from the current win streak, then applies
        /// them and updates the streak. The points are read before the streak changes, so the first
        /// win of a streak uses ap_win[0].
        /// </summary>
        public void GiveEventRewards(bool win, DateTime completeTime)
        {
            int ap = GetAPEventReward(win);
            GiveEventRewards(ap, win, true, completeTime);
        }

        /// <summary>
        /// Adds ap to the event score and grants every score reward crossed on the way. Without a
        /// current event, nothing happens and the streak stays as it is.
        /// </summary>
        public void GiveEventRewards(int ap, bool win, bool updateConsecutiveWins, DateTime completeTime)
        {
            PVPEventRef currentEvent = GetCurrentEventRef();
            if (currentEvent == null)
            {
                return;
            }

            if (updateConsecutiveWins)
            {
                if (win)
                {
                    gameState.consecutiveWins++;
                }
                else
                {
                    gameState.consecutiveWins = 0;
                }
            }

            // Rewards are looked up for the range from the old score to the new one before AP is
            // increased. Reordering these two lines would pass the same value twice and skip the
            // thresholds being crossed.
            List<PVPEventRewardRef> rewardRefs = GetCurrentEventScoreReward(gameState.AP, gameState.AP + ap);

            gameState.AP += ap;

            foreach (PVPEventRewardRef ref1 in rewardRefs)
            {
                // The analytics source tells invasion events, which have an invasionBotRef, apart
                // from ordinary PvP events.
                GiveReward(ref1, completeTime, currentEvent.invasionBotRef == null ? EventSource.EventReward : EventSource.InvasionEventReward);
            }
        }

        /// <summary>
        /// Picks event points for a result. A win indexes ap_win by the current streak and clamps
        /// to the last entry. With ap_win = [10, 20, 30] and a streak of 5, the win gives 30. A
        /// loss gives ap_lose. Without an event, the result is 0.
        /// </summary>
        private int GetAPEventReward(bool win)
        {
            PVPEventRef eventRef = GetCurrentEventRef();

            if (eventRef == null)
            {
                return 0;
            }

            int ap = 0;

            if (win)
            {
                if (gameState.consecutiveWins < eventRef.ap_win.Count)
                {
                    ap = eventRef.ap_win[gameState.consecutiveWins];
                }
                else
                {
                    ap = eventRef.ap_win[eventRef.ap_win.Count - 1];
                }
            }
            else
            {
                ap = eventRef.ap_lose;
            }

            return ap;
        }

        /// <summary>
        /// A null or empty CurrentEventName means no event. Otherwise the event must exist in
        /// reference data, because Get is used rather than Find.
        /// </summary>
        public PVPEventRef GetCurrentEventRef()
        {
            if (String.IsNullOrEmpty(gameState.PlayerData.CurrentEventName))
            {
                return null;
            }

            return reference.Get<PVPEventRef>(gameState.PlayerData.CurrentEventName);
        }

        public RewardRef GetRewardsForMission(MissionRef mission, bool win)
        {
            return reference.Find<RewardRef>(win ? mission.reward_id_win : mission.reward_id_lose);
        }

        /// <summary>
        /// Begins a duel. It records the revenge mail (if any), resets the PvP find counter and
        /// stores the all-in flag that later scales victory points. It spends energy unless the
        /// tutorial makes PvP free. All-in spends GetMaxEnergy() bars, otherwise one bar.
        /// </summary>
        public void StartDuel(string mailID, bool allIn, System.DateTime startTime)
        {
            gameState.ActiveDuelData.revengeMailId = mailID;
            gameState.consecutivePvpFinds = 0;
            gameState.IsDuelAllIn = allIn;
            if (!gameState.TutorialData.PVPIsFree())
            {
                if (allIn)
                {
                    ConsumeAllEnergy(startTime);
                }
                else
                {
                    ConsumeOneEnergy(startTime);
                }
            }
            // Starting a duel always drops any active shield.
            RemoveAllShields(startTime);

            // Both win and lose video offers are preloaded because the result is not known yet.
            if (AAds_Wrapper.Instance != null)
            {
                AAds_Wrapper.Instance.PreloadCurrentMissionCVAs(GetCVAPVPOffer(true));
                AAds_Wrapper.Instance.PreloadCurrentMissionCVAs(GetCVAPVPOffer(false));
            }
        }

        void ConsumeOneEnergy(System.DateTime consumeTime)
        {
            ConsumeEnergy(1, consumeTime);
        }

        void ConsumeAllEnergy(System.DateTime consumeTime)
        {
            ConsumeEnergy(GetMaxEnergy(), consumeTime);
        }

        /// <summary>
        /// Subtracts count bars without checking the balance. Leaving a full bar count resets
        /// LastEnergyWaistOrRestore, so regeneration (see GetEnergyParamsByTime) is timed from the
        /// moment energy first drops below maximum. While energy is already below maximum, the
        /// earlier anchor is kept.
        /// </summary>
        public void ConsumeEnergy(int count, System.DateTime consumeTime)
        {
            int maxEnergyBars = GetMaxEnergy();
            if (gameState.PlayerData.EnergyBars == maxEnergyBars)
            {
                gameState.PlayerData.LastEnergyWaistOrRestore = consumeTime;
            }
            gameState.PlayerData.EnergyBars -= count;
        }

        /// <summary>
        /// Scales vp_win by the all-in multiplier and truncates. If vp_win were 10 and the
        /// multiplier 1.5, the result would be 15; a product of 12.9 would give 12.
        /// </summary>
        int GetDuelVictoryPointsCount()
        {
            float modifier = gameState.IsDuelAllIn ? reference.GetFloat("all_in_pvp_reward_multiplier") : 1f;
            int vp = (int)(reference.GetInt("vp_win") * modifier);
            return vp;
        }

        /// <summary>
        /// Settles a duel from the client-sent reward data. It updates the streak counters, grants
        /// drops, VP, event points, the win/loss tally, experience and stolen vault currency,
        /// schedules the video offer and then clears the duel state.
        /// </summary>
        public virtual void FinishDuel(RewardData reward, bool offerVideoAvailable, DateTime now, List<StoreItemRef> droppedStoreItems)
        {
            if (reward.Win)
            {
                if (!String.IsNullOrEmpty(gameState.ActiveDuelData.revengeMailId))
                {
                    gameState.RevengedMails.Add(new RevengedMailData { Id = gameState.ActiveDuelData.revengeMailId });
                }
                // loseCount and consecutiveWinsRegularPVP are never both non-zero after a duel.
                // The first result after a switch only zeroes the other counter. Starting from
                // 0/0, L→loseCount 1; W→loseCount 0, streak 0; W→streak 1; L→streak 0, loseCount
                // 0; L→loseCount 1.
                if (gameState.loseCount == 0)
                {
                    gameState.consecutiveWinsRegularPVP++;
                }
                gameState.loseCount = 0;
                if(GetInvasionRules().GetActiveInvasionBotRef() != null)
                {
                    gameState.pvpDuringInvasionCount++;
                }
            }
            else
            {
                if (gameState.consecutiveWinsRegularPVP == 0)
                {
                    gameState.loseCount++;
                }
                gameState.consecutiveWinsRegularPVP = 0;
            }

            foreach (StoreItemRef item in droppedStoreItems)
            {
                _storeRules.AddStoreItemGeneric(item, false, true, EventSource.Game);
            }

            AddPVPWinPoints(reward.VictoryPoints);
            GiveEventRewards(reward.Win, now);
            RegisterPVPResult(reward.Win);
            AddExperience(reward.Experience, now);

            // Vault and supply steals are both paid in the vault currency but logged under
            // different sources.
            string vault = GetCurrencyRules().GetVaultCurrency();

            AddCurrency(reward.ThirdCurrencyVault, vault, EventSource.StealVault, true);
            AddCurrency(reward.ThirdCurrencySupply, vault, EventSource.StealSupply, true);

            if (offerVideoAvailable)
            {
                CVAOfferRef offer = GetCVAPVPOffer(reward.Win);
                if (offer != null)
                {
                    // A non-energy offer, or an energy offer that is not FullLost, schedules a
                    // single watchdog for itself.
                    if (offer is CVAEnergyRewardRef == false || // offer is not energy
                        offer is CVAEnergyRewardRef && (offer as CVAEnergyRewardRef).energyEventType != CVAEnergyEventType.FullLost) // OR offer is energy but it is not the 'Full Lost' offer - we add single watchdog item standardly
                    {
                        AddWatchdogItem(offer.id, now.AddHours(offer.periodInHours));
                    }
                    else // if its a 'Full Lost' energy offer we must generate an energy watchdog item for each available 'Every Time' energy CVA
                    {
                        // A FullLost energy offer sets the viewed flag and instead schedules one
                        // watchdog for each available EveryTime energy offer.
                        gameState.isFullEngergyCVAViewed = true;
                        List<CVAEnergyRewardRef> energyOffers = GetAvailableEnergyOffers(CVAEnergyEventType.EveryTime);
                        energyOffers.ForEach(of => { AddWatchdogItem(of.id, now.AddHours(of.periodInHours)); });
                    }
                }
            }
            // The duel data is cleared last because revengeMailId was read from it above.
            gameState.ActiveDuelData = null;
            gameState.PvPBot = string.Empty;
        }

        /// <summary>
        /// Marks the synced PvP mission as active and last played, and activates the given number
        /// of boosts.
        /// </summary>
        public void StartSyncPvpMission(string missionId, long activeBoostsCount)
        {
            gameState.ActiveMissionID = missionId;
            gameState.LastPlayedMissionID = missionId;
            ActivateBoosts(activeBoostsCount);
        }

        /// <summary>
        /// Grants an optional reward and clears the active mission. isWin and isHeadshot are not
        /// used here.
        /// </summary>
        public void FinishSyncPvpMission(string rewardId, bool isWin, bool isHeadshot, DateTime completeTime)
        {
            if (!string.IsNullOrEmpty(rewardId))
            {
                RewardRef reward = reference.Find<RewardRef>(rewardId);
                if (reward != null)
                {
                    GiveReward(reward, completeTime, EventSource.Game);
                }
            }
            gameState.ActiveMissionID = null;
        }

        /// <summary>
        /// Returns the rewards of the current event and bracket whose score thresholds lie between
        /// the two scores.
        /// </summary>
        public List<PVPEventRewardRef> GetCurrentEventScoreReward(long scorePrev, long scoreCurrent)
        {
            return GetEventRewardsForParticipating(gameState.PlayerData.CurrentEventName, gameState.PlayerData.CurrentBracketEventBracketRefId, false, scorePrev, scoreCurrent);
        }

        public void RegisterPVPResult(bool win)
        {
            if (win)
            {
                gameState.PlayerData.Wins++;
            }
            else
            {
                gameState.PlayerData.Loses++;
            }
        }

        /// <summary>
        /// Builds inventory armor data holding only the id.
        /// </summary>
        private ArmorData CreateArmorData(string id)
        {
            var ar = reference.Find<ArmorRef>(id);
            var armorData = new ArmorData();
            armorData.Id = id;
            return armorData;
        }

        public void BuyEarlyUnlock(StoreItemRef storeItem)
        {
            _storeRules.AddStoreItemGeneric(storeItem, false, true, EventSource.Store);
        }

        /// <summary>
        /// Only the early-unlock item id is stored. The analytics event is sent when withAnalytic
        /// is set, always under the Store source.
        /// </summary>
        public void AddBoughtEarlyUnlock(StoreItemRef storeItem, bool withAnalytic, string sourceOverride)
        {
            gameState.Inventory.AddEarlyUnlockItem(storeItem.item.id);

            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, EventSource.Store, sourceOverride, null, null);
        }

        public void AddBoughtArmor(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource, string sourceOverride)
        {
            gameState.Inventory.AddArmor(CreateArmorData(storeItem.item.id));

            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, eventSource, sourceOverride, null, null);
        }

        /// <summary>
        /// The weapon is added to the inventory before the callback, so OnAddWeapon observes it as
        /// owned.
        /// </summary>
        public void AddBoughtWeapon(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource, string sourceOverride)
        {
            string weapon_id = storeItem.item.id;
            gameState.Inventory.AddWeapon(weapon_id);
            _callbackReceiver.OnAddWeapon(weapon_id);

            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, eventSource, sourceOverride, null, null);
        }

        /// <summary>
        /// This shorthand always logs analytics.
        /// </summary>
        public void AddBoughtBaseUnitSet(StoreItemRef storeItem)
        {
            AddBoughtBaseUnitSet(storeItem, true);
        }

        public void AddBoughtBaseUnitSet(StoreItemRef storeItem, bool withAnalytic)
        {
            string baseUnitSetId = storeItem.item.id;
            gameState.Inventory.AddBaseUnitSet(baseUnitSetId);

            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, EventSource.Game);
        }

        public void AddBoughtCountable(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource, string sourceOverride = null)
        {
            string countableItemId = storeItem.item.id;
            // The amount comes from the store item, so a pack of several units adds them all at
            // once.
            AddCountable(countableItemId, storeItem.Get_amount());

            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, eventSource, sourceOverride, null, null);
        }

        public void AddCountable(string itemId, long amount)
        {
            gameState.Inventory.AddCountableItem(itemId, amount);
            _callbackReceiver.OnAddCountable(itemId);
        }

        /// <summary>
        /// Notifies power changes after an upgrade. A weapon reports only if it is equipped and its
        /// power rose. A null item means a base upgrade and reports any change, with the current
        /// room-set type. Any other non-null item is ignored.
        /// </summary>
        public void OnAddIPowerItem(long oldPower, EntityRef upgradableItem)
        {
            if (upgradableItem != null && upgradableItem is PlayerWeaponRef)
            {
                if (IsWeaponEquipped(upgradableItem.id))
                {
                    PlayerWeaponRef weapon = upgradableItem as PlayerWeaponRef;
                    long newPower = InventoryUtils.GetPower<PlayerWeaponRef>(reference, weapon, gameState.Inventory);
                    if (newPower > oldPower)
                        _callbackReceiver.OnAttackPowerChanged(newPower);
                }
            }
            else if (upgradableItem == null)
            {
                long newPower = InventoryUtils.GetBasePower(reference, gameState.Inventory);
                RoomWaveSetRef.RoomSetType roomSetType = InventoryUtils.GetBaseType(reference, gameState.Inventory);
                if (newPower != oldPower)
                    _callbackReceiver.OnBasePowerChanged(newPower, roomSetType);
            }
        }

        /// <summary>
        /// An upgrade can finish at once when it has no timer, when it is paid in the
        /// time-conversion currency, or when instant upgrades are switched on.
        /// </summary>
        public bool CanUpgradeInstantAdded(StoreItemRef sItem, string currency)
        {
            return sItem.Get_timer() <= 0 || currency == GetCurrencyRules().GetTimeConversionCurrency() || IsInstantUpgrades();
        }

        public StoreItemRef GetStoreItemForWeaponUpgrade(PlayerWeaponRef weapon, WeaponUpgradeRef upgrade)
        {
            // The store item registered for the upgrade id comes first. Otherwise it is taken from
            // the weapon's per-tier, per-level table, indexed by the upgrade's tier and level.
            StoreItemRef sItem = GetStoreItemOf(upgrade.id);

            if (sItem == null)
                sItem = weapon.upgradeStoreItemsLink[upgrade.tier].upgradeStoreItemsByLevel[upgrade.level];

            return sItem;
        }

        /// <summary>
        /// Buys a weapon upgrade. An already purchased upgrade is a no-op. Any pending watchdog for
        /// the same weapon/upgrade pair is removed first, so a timed purchase never leaves two
        /// timers and an instant purchase cancels a running one.
        /// </summary>
        public void BuyWeaponUpgrade(PlayerWeaponRef weapon, WeaponUpgradeRef upgrade, StoreItemRef item, System.DateTime currentTime, bool instant)
        {
            if (IsUpgradePurchaised(weapon.id, upgrade.id))
                return;

            string wdItemId = GetWatchdogItemIdForWeaponUpgrade(weapon, upgrade);
            WatchdogItem wDogItem = GetWatchdogItem(wdItemId);
            if (wDogItem != null)
                gameState.WatchdogItems.Remove(wDogItem);

            if (instant)
            {
                // Total attack power is captured before any change so OnAddIPowerItem can tell
                // whether it rose.
                long oldPower = InventoryUtils.GetWeaponAttackPower(reference, gameState.Inventory);

                // A whole-tier upgrade applies every upgrade of that tier in one purchase.
                if (upgrade.parameter_id == UpgradeType.weapon_upgrade_whole_tier)
                {
                    int tier = upgrade.tier;
                    IEnumerable<WeaponUpgradeRef> wUpgrades = InventoryUtils.GetAllWeaponUpgradesOfTier(weapon, tier, true);
                    foreach (WeaponUpgradeRef wUpgrade in wUpgrades)
                    {
                        AddBoughtWeaponUpgrade(weapon.id, wUpgrade);
                    }
                }
                else
                    AddBoughtWeaponUpgrade(weapon.id, upgrade);

                OnAddIPowerItem(oldPower, weapon);
            }
            else
            {
                // A timed upgrade only schedules a watchdog; FinishWatchdogForItem applies it when
                // the timer is done.
                AddWatchdogItem(wdItemId, currentTime.AddSeconds(item.Get_timer()));
            }
        }

        public void AddBoughtWeaponUpgrade(string upgradable_weapon_id, WeaponUpgradeRef upgradeRef)
        {
            AssignWeaponUpgrade(upgradable_weapon_id, upgradeRef.parameter_id, upgradeRef.id);
        }

        /// <summary>
        /// Checks the weapon id against the currently equipped weapon ids.
        /// </summary>
        public bool IsWeaponEquipped(string weapon_id)
        {
            return gameState.Inventory.GetEquippedWeaponIds().Contains(weapon_id);
        }

        /// <summary>
        /// Base-upgrade counterpart of BuyWeaponUpgrade. Its watchdog is keyed by the store item id
        /// alone, which is how FinishWatchdogForItem tells it apart from weapon upgrades.
        /// </summary>
        public void BuyBaseUpgrade(StoreItemRef item, System.DateTime currentTime, bool instant)
        {
            UpgradeRef upgrade = item.item as UpgradeRef;
            if (IsUpgradePurchaised(upgrade.upgradable_item_id, upgrade.id))
                return;

            WatchdogItem wDogItem = GetWatchdogItem(item.id);
            if (wDogItem != null)
                gameState.WatchdogItems.Remove(wDogItem);

            if (instant)
            {
                long oldPower = InventoryUtils.GetBasePower(reference, gameState.Inventory);
                AddBoughtBaseUpgrade(item);
                OnAddIPowerItem(oldPower, null);
            }
            else
            {
                AddWatchdogItem(item.id, currentTime.AddSeconds(item.Get_timer()));
            }
        }

        /// <summary>
        /// Besides assigning the upgrade, this bumps the analytics counter for base upgrades.
        /// </summary>
        public void AddBoughtBaseUpgrade(StoreItemRef storeItem)
        {
            BaseUpgradeRef upgrade = storeItem.item as BaseUpgradeRef;
            AssignBaseUpgrade(upgrade.upgradable_item_id, upgrade.parameter_id, upgrade.id);
            Analytics.Calculator.BaseUpgradeWasAdded();
        }

        /// <summary>
        /// Logs the pack once, then adds each contained store item tagged with the pack id as its
        /// source.
        /// </summary>
        public void AddBoughtItemPack(ItemPackRef itemPack)
        {
            Env.gameAnalytics.ECO__ITEM_SOURCE(itemPack, EventSource.Store, itemPack.id, null, null);

            foreach (var storeItem in itemPack.storeItems)
            {
                _storeRules.AddStoreItemGeneric(storeItem, false, true, EventSource.Store, itemPack.id);
            }
        }

        /// <summary>
        /// Builds a watchdog id as "weaponId;upgradeId". For example, ids "w1" and "u3" give
        /// "w1;u3". Ids must not contain ';' or the split below cannot recover them.
        /// </summary>
        public string GetWatchdogItemIdForWeaponUpgrade(EntityRef upgradableItem, UpgradeRef upgrade)
        {
            return upgradableItem.id + ";" + upgrade.id;
        }

        /// <summary>
        /// Splitting drops empty pieces, so a plain store item id yields one element and a
        /// weapon-upgrade id yields two.
        /// </summary>
        public string[] TryGetWatchdogItemAsWeaponUpgradeData(String wdItemId)
        {
            return wdItemId.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Completes an expired watchdog item. Two or more id pieces mean a weapon upgrade;
        /// otherwise the id is looked up as a store item holding a base upgrade. Purchase status is
        /// checked again so an upgrade already applied is not applied twice. Every item, upgrade or
        /// not, is then passed to the invasion rules.
        /// </summary>
        public void FinishWatchdogForItem(WatchdogItem item)
        {
            UpgradeRef upgrade = null;
            EntityRef upgradable_item = null;
            StoreItemRef sItem = null;

            string[] wDogData = TryGetWatchdogItemAsWeaponUpgradeData(item.Id);

            if (wDogData.Length > 1) //we're dealing with a weapon upgrade(upgradeble item / upgrade)
            {
                upgradable_item = reference.Find<PlayerWeaponRef>(wDogData[0]);
                upgrade = reference.Find<WeaponUpgradeRef>(wDogData[1]);
            }
            else //the item is either base upgrade or unit upgrade
            {
                sItem = reference.Find<StoreItemRef>(item.Id);
                if (sItem != null)
                {
                    upgrade = sItem.item as UpgradeRef;
                }
            }

            if (upgrade != null)
            {
                if (sItem != null && upgrade is BaseUpgradeRef && !this.IsUpgradePurchaised(upgrade.upgradable_item_id, upgrade.id)) 
                {
                    long oldPower = InventoryUtils.GetBasePower(reference, gameState.Inventory);
                    this.AddBoughtBaseUpgrade(sItem);
                    this.OnAddIPowerItem(oldPower, null);
                }

                if (upgradable_item != null && upgrade is WeaponUpgradeRef && !this.IsUpgradePurchaised(upgradable_item.id, upgrade.id)) 
                {
                    long oldPower = InventoryUtils.GetWeaponAttackPower(reference, gameState.Inventory);
                    this.AddBoughtWeaponUpgrade(upgradable_item.id, upgrade as WeaponUpgradeRef);
                    this.OnAddIPowerItem(oldPower, upgradable_item);
                }
            }

            _invasionRules.FinishWatchdogForItem(item);
        }

        /// <summary>
        /// Applies a base upgrade and compares the room-set group id before and after the change.
        /// When the group changes, a random room set of the new group is picked; otherwise the
        /// current set is kept.
        /// </summary>
        public void AssignBaseUpgrade(string item_id, UpgradeType upgradeType, string upgrade_id)
        {
            UpgradesData upgradesData = gameState.Inventory.GetUpgrades(item_id);
            string oldGroupId = reference.GetCurrentBaseRoomSetGroupId(upgradesData);
            gameState.Inventory.ChangeUpgrade(item_id, upgradeType, upgrade_id);
            string newGroupId = reference.GetCurrentBaseRoomSetGroupId(upgradesData);
            if (oldGroupId != newGroupId)
            {
                gameState.Inventory.SetBaseRoomSet(reference.GetRandomBaseRoomSetId(upgradesData));
            }
        }

        public virtual void AssignWeaponUpgrade(string item_id, UpgradeType upgradeType, string upgrade_id)
        {
            gameState.Inventory.ChangeUpgrade(item_id, upgradeType, upgrade_id);
        }

        /// <summary>
        /// Only one shield is active: existing shields are removed before the new one starts.
        /// </summary>
        public void EquipShield(StoreItemRef sItem, DateTime startTime)
        {
            ShieldRef shield = sItem.item as ShieldRef;

            RemoveAllShields(startTime);
            AddShield(shield, startTime);

            _callbackReceiver.OnEquipItem(shield.id);
        }

        public void GiveRewardForMysteryBox(string rewardItemId, string mysteryBoxId)
        {
            // Find may return null for an unknown id, and the result goes to the store rules
            // unchecked.
            var sIRef = reference.Find<StoreItemRef>(rewardItemId);
            _storeRules.AddStoreItemGeneric(sIRef, false, false, EventSource.MysteryBox, mysteryBoxId);
        }

        public void updateClanLeaveTime(DateTime clanLeaveTime)
        {
            gameState.lastClanLeaveTime = clanLeaveTime;
        }

        /// <summary>
        /// Credits energy regenerated since LastEnergyWaistOrRestore and returns the current bar
        /// count. The anchor moves forward only by whole restore periods, so partial progress
        /// carries over. With max 5, 2 bars, restore time 300 s and 1000 s elapsed: 3 bars are
        /// restorable, capped at the 3 missing, so the result is 5 and the anchor advances 900 s.
        /// With 700 s elapsed: 2 bars are added, giving 4, and the anchor advances 600 s, keeping
        /// 100 s toward the next bar. At maximum energy, nothing changes.
        /// </summary>
        public int GetEnergyParamsByTime(DateTime now)
        {
            int energyBars = gameState.PlayerData.EnergyBars;
            int maxEnergyBars = GetMaxEnergy();
            if (energyBars < maxEnergyBars)
            {
                DateTime lastEnergyWaistOrRestore = gameState.PlayerData.LastEnergyWaistOrRestore;
                double secondsSinceLastWaist = (now - lastEnergyWaistOrRestore).TotalSeconds;

                int energyRestoreTime = reference.GetInt("energy_restore_time"); //in seconds
                
                int energyBarsToRestore = (int)(secondsSinceLastWaist / energyRestoreTime); //energy bars to restore since last waist or restore

                int energyBarsToAdd = (energyBarsToRestore >= (maxEnergyBars - energyBars)) ? (maxEnergyBars - energyBars) : energyBarsToRestore;

                if (energyBarsToAdd > 0)
                {
                    energyBars += energyBarsToAdd;
                    TimeSpan timeToAdd = new TimeSpan(0, 0, energyBarsToAdd * energyRestoreTime);
                    lastEnergyWaistOrRestore += timeToAdd;
                    UpdateEnergyParams(energyBars, lastEnergyWaistOrRestore);
                }
            }
            return energyBars;
        }

        /// <summary>
        /// Compares against the stored bar count only; regeneration is credited by
        /// GetEnergyParamsByTime, not here.
        /// </summary>
        public bool CanConsumeEnergy(int count)
        {
            return (gameState.PlayerData.EnergyBars >= count);
        }

        /// <summary>
        /// Stores the active leaderboard names and works out the current event from them.
        /// "TopScoreVP" entries are skipped. If several PvP or bracket events are listed, the last
        /// one wins.
        /// </summary>
        public void UpdateLeaderboardsParams(List<LeaderboardInfo> activeLeaderboards, DateTime lastLeaderboardSync, string currentEventBracketLeaderboardNameForSend)
        {
            List<string> activeLeaderboardsTelbeToNames = new List<string>();
            PVPEventRef eventRef = null;
            foreach (LeaderboardInfo info in activeLeaderboards)
            {
                activeLeaderboardsTelbeToNames.Add(info.leaderboardTelbeToName);

                if (info.leaderboardTelbeToName != "TopScoreVP")
                {//else - P2G Online Leaderboard
                    PVPEventRef pvpEventRef = reference.Find<PVPEventRef>(info.leaderboard);
                    if (pvpEventRef != null)
                    {
                        if (pvpEventRef.eventType == EventType.PVPEvent || pvpEventRef.eventType == EventType.PVPBracketEvent)
                        {
                            eventRef = pvpEventRef;
                        }
                    }
                }
            }
            if (eventRef != null)
            {
                // Event fields are rewritten only when the event id changes, so the same event
                // keeps its stored bracket.
                if (eventRef.id != gameState.PlayerData.CurrentEventName)
                {
                    switch (eventRef.eventType)
                    {
                        case EventType.PVPEvent:
                            {
                                gameState.PlayerData.CurrentEventName = eventRef.id;

                                //bracket not used in event, it only needs for leaderboards with bracket.
                                gameState.PlayerData.CurrentBracketEventBracketRefId = string.Empty;
                                gameState.PlayerData.CurrentBracketEventBracketName = string.Empty;
                                break;
                            }
                        case EventType.PVPBracketEvent:
                            {
                                gameState.PlayerData.CurrentEventName = eventRef.id;
                                gameState.PlayerData.CurrentBracketEventBracketName = currentEventBracketLeaderboardNameForSend;
                               
                                // A bracket event also records the bracket ref and the bracket
                                // leaderboard name supplied by the caller.
                                PVPEventBracketRef eventBracket = GetLeaderboardBracketForEvent(eventRef.id);
                                gameState.PlayerData.CurrentBracketEventBracketRefId = eventBracket.id;
                                break;
                            }
                    }
                }
            }
            else
            {
                // Without an active event, all event and bracket fields are cleared, so
                // GetCurrentEventRef returns null.
                gameState.PlayerData.CurrentEventName = string.Empty;
                gameState.PlayerData.CurrentBracketEventBracketRefId = string.Empty;
                gameState.PlayerData.CurrentBracketEventBracketName = string.Empty;
            }
            // CurrentBracketEventName is cleared on every sync, whatever the event.
            gameState.PlayerData.CurrentBracketEventName = string.Empty;

            gameState.PlayerData.ActiveLeaderboards = activeLeaderboardsTelbeToNames;
            gameState.PlayerData.LastLeaderboardSync = lastLeaderboardSync;
        }

        public void SetGameSettings(bool musicEnabled, bool soundsEnabled, int sensivityLevel, bool notificationsEnabled, bool braggingEnabled)
        {
            gameState.gameSettingsData.MusicEnabled = musicEnabled;
            gameState.gameSettingsData.SoundsEnabled = soundsEnabled;
            gameState.gameSettingsData.SensivityLevel = sensivityLevel;
            gameState.gameSettingsData.NotificationsEnabled = notificationsEnabled;
            gameState.gameSettingsData.BraggingEnabled = braggingEnabled;
        }

        /// <summary>
        /// Shared reward path: currencies, VP, experience, then each store item through the store
        /// rules with the given source.
        /// </summary>
        public virtual void GiveReward(RewardRef reward, DateTime now, EventSource eventSource)
        {
            GiveCurrenciesFromReward(reward, eventSource);
            AddPVPWinPoints(reward.vp);
            AddExperience(reward.xp, now);
            
            if (reward.store_items.Count > 0)
            {
                foreach (var item in reward.store_items)
                {
                    _storeRules.AddStoreItemGeneric(item, false, true, eventSource);
                }
            }
        }

        /// <summary>
        /// A null list is a no-op. Each id must exist, because Get is used.
        /// </summary>
        public void GiveStoreItems(List<string> storeItems, EventSource eventSource)
        {
            if (storeItems != null)
            {
                foreach (var item in storeItems)
                {
                    StoreItemRef sref = reference.Get<StoreItemRef>(item);
                    _storeRules.AddStoreItemGeneric(sref, false, true, eventSource);
                }
            }
        }

        public void StoreDuelData(DuelData duelData)
        {
            gameState.ActiveDuelData = duelData;
        }

        /// <summary>
        /// The first nickname change is free. After that, the configured cost applies, or 0 when
        /// none is set.
        /// </summary>
        public int GetChangeNicknamePrice()
        {
            if (!gameState.nicknameChanged)
            {
                return 0;
            }

            return reference.GetIntOrDefault("change_nickname_hc_cost", 0);
        }

        /// <summary>
        /// Allowed when the player lacks nothing of the nickname currency for the current price,
        /// which is always the case while the change is free.
        /// </summary>
        public bool IsCanChangeNickname()
        {
            int price =  GetChangeNicknamePrice();
            return GetLackOfCurrency(GetCurrencyRules().GetChangeNicknameCurrency(),price) <= 0;
        }
    }
}
