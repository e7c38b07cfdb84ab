/*
 * Store-visibility and offer logic for the play service: it decides whether store items, packs and
 * mystery boxes are hidden, finds which event, season, VIP goal or pack offers a given item, and
 * picks tier coefficients for items. It also shows post-mission popups (one-time offers, early
 * chapter unlocks, story dialogs, CVA offers), using PlayerPrefs flags so that each is shown only
 * when its stored state allows. IsHiddenInStore is the shared gate that most lookups and popups go
 * through before returning or showing anything. Purchase requests end in the TryToBuy overloads,
 * which narrow or adapt their callbacks onto one fuller overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.StringInterning;

namespace Services
{
    public partial class Play : Service, IUserLevelProvider, IClanInventoryListener, IPlayRulesCallbackReceiver
    {
        #region Markable items

        public void ToggleItemMark(StoreItemRef item, bool mark)
        {
            // The mark is stored per item id as 1 or 0 under a fixed key prefix, so it persists
            // across sessions.
            PlayerPrefs.SetInt(STORE_ITEM_MARK_PREFIX + item.id, mark ? 1 : 0);
        }

        public bool IsMarkableBadgeSupported(StoreItemRef item)
        {
            // Returns false for every item, so IsWithMarkableBadge returns false and
            // RefreshMarkableBadge writes nothing.
            return false;
        }

        private bool IsMarkableBadgeTriggered(StoreItemRef item)
        {
            return false;
        }

        public bool IsWithMarkableBadge(StoreItemRef item)
        {
            if (IsMarkableBadgeSupported(item))
            {
                // A badge shows only while its trigger holds and the player has not yet marked the
                // item as seen.
                return IsMarkableBadgeTriggered(item) && !IsItemMarked(item);                
            }
            return false;                     
        }

        public void RefreshMarkableBadge(StoreItemRef item, bool selected)
        {
            if (IsMarkableBadgeSupported(item))
            {
                // While the trigger holds, selecting the item marks it, and deselecting leaves the
                // mark as it is. When the trigger no longer holds, the mark is cleared so the
                // badge can show again on a later trigger.
                if (IsMarkableBadgeTriggered(item))
                {
                    if (selected)
                    {
                        ToggleItemMark(item, true);
                    }
                }
                else
                {
                    ToggleItemMark(item, false);
                }
            }
        }

        public static bool HasNewPrice(IStoreItemPriceInfoProvider item)
        {
            // The secondary currency is optional: an empty one is skipped, so only the main price
            // decides.
            string curSecondary = item.GetSecondaryPriceCurrency();

            return HasNewPrice(item, item.GetMainPriceCurrency()) ||
                (!string.IsNullOrEmpty(curSecondary) && HasNewPrice(item, curSecondary));
        }

        public static bool HasNewPrice(IStoreItemPriceInfoProvider item, string currency)
        {
            if (string.IsNullOrEmpty(currency))
            {
                return false;
            }

            // A new price counts only when it is strictly positive, so zero or negative values
            // read as no new price.
            return PlayRules.GetNewPrice(item, currency) > 0;
        }

        #endregion

        public bool IsHiddenInStore(StoreItemRef sItem)
        {            
            // The checks run in order, and the first decisive one wins. The hiding conditions for
            // clan items, packs and boxes come before the ownership, ingredient and redirect
            // checks, so owning an item never shows an unavailable pack.
            if (sItem.item is IClanItem && !Env.clan.rules.IsInClan())
            {
                return true;
            }

            if (sItem is ItemPackRef)
            {
                if (!IsItemPackAvailable(sItem as ItemPackRef))
                {
                    return true;
                }
            }

            if (sItem is MysteryBoxRef)
            {
                var items = (sItem as MysteryBoxRef).items;
                var available = false;
                // The scan stops at the first box entry whose underlying item can still be added.
                // A box with no entries, or none addable, is hidden.
                for (var i = 0; i < items.Count && !available; i++)
                {
                    available |= Env.store.CanBeAdded(reference.Get<StoreItemRef>(items[i].storeItemId).item.id, string.Empty);
                    if (available)
                    {
                        break;
                    }
                }
                if (!available)
                {
                    return true;
                }
            }

            // An owned item stays visible, except a support drone weapon, which still goes through
            // the remaining checks.
            if (!(sItem.item is SupportDroneWeaponRef) && rules.gameState.Inventory.HasItem(sItem.item.id))
            {
                return false;
            }

            if (sItem.craftRecipe != null && Env.store.GetAmountOfIngredients(sItem.craftRecipe) > 0)
            {
                return false;
            }

            string redirectText;
            Action redirectAction;
            // redirectText and redirectAction are filled in only to satisfy the call. What matters
            // is whether redirect info exists.
            if (sItem.Get_redirect_enabled() && StoreScreenContent.GetRedirectInfo(sItem, out redirectText, out redirectAction))
            {
                return false;
            }

            var blockingMission = sItem.BlockingMission;
            var requiredMission = sItem.RequiredMission;
            var clanLevelHighLimit = sItem.ClanLevelHighLimit;
            var clanLevelLowLimit = sItem.ClanLevelLowLimit;

            // Hidden if flagged hidden, if its blocking mission is done, if its required mission
            // is not yet done, or if the clan level is outside its limits. Empty mission ids skip
            // their checks.
            return sItem.Get_hidden() 
                || (!string.IsNullOrEmpty(blockingMission) && rules.IsMissionCompleted(blockingMission))
                || (!string.IsNullOrEmpty(requiredMission) && !rules.IsMissionCompleted(requiredMission))
                || (!IsVisibleByClanLevel(clanLevelLowLimit, clanLevelHighLimit))
                ;
        }

        /// <summary>
        /// The low limit is passed as before and the high limit as after, and 0 on either side
        /// means no bound. Example: limits 3 and 5 with clan level 4 give visible. A player not in
        /// a clan counts as level 0, so limits 3 and 5 hide the item, while limits 0 and 5 show it.
        /// </summary>
        private bool IsVisibleByClanLevel(int before, int after)
        {
            if (before == 0 && after == 0)
            {
                return true;
            }

            var clanLevel = Env.clan.rules.IsInClan() ? Env.clan.rules.GetClanLevel() : 0;
            var checkBefore = before == 0 || clanLevel >= before;
            var checkAfter = after == 0 || clanLevel <= after;
            return checkAfter && checkBefore;
        }

        public bool IsCraftPartStoreItemAvailableForBuy(StoreItemRef storeItem)
        {
            // The item is buyable only if it is not chapter-locked, not hidden, and can be added.
            // It also needs a positive price in its main currency or its non-empty secondary
            // currency.
            if (Env.play.rules.IsStoreItemLockedByChapter(storeItem, Env.serverTime.UtcNow))
            {
                return false;
            }

            if (Env.play.IsHiddenInStore(storeItem))
            {
                return false;
            }

            if (!Env.store.CanBeAdded(storeItem.item.id, string.Empty))
            {
                return false;
            }

            return PlayRules.GetPrice(storeItem, storeItem.GetMainPriceCurrency()) > 0
                || (!string.IsNullOrEmpty(storeItem.GetSecondaryPriceCurrency()) && PlayRules.GetPrice(storeItem, storeItem.GetSecondaryPriceCurrency()) > 0);
        }
        
        public MysteryBoxRef GetAnyMysteryBox()
        {
            // Returns the first box, in reference order, whose category is in the store and which
            // IsHiddenInStore does not hide; returns null if there is none.
            foreach (var box in reference.GetAll<MysteryBoxRef>())
            {
                if (!reference.Get<CategoryRef>(box.Get_category_id()).in_store)
                {
                    continue;
                }

                if (IsHiddenInStore(box))
                {
                    continue;
                }

                return box;
            }
            return null;
        }

        private bool CheckMBoxContainsFuseComponents(EntityRef fusableItem, MysteryBoxRef box)
        {
            for (int i = 0; i < box.items.Count; i++)
            {
                var storeItem = reference.Get<StoreItemRef>(box.items[i].storeItemId);
                // Each box entry is resolved to its fused form, and entries with no fused item are
                // skipped. An entry matches only if its fusion value for the drone kind of
                // fusableItem is positive. For any other fusableItem type the result is false.
                var f = rules.GetFusedItem(storeItem.item, storeItem.inventoryIndex);
                if (f == null)
                {
                    continue;
                }

                if (fusableItem is SupportDroneRef && f.fusion_value_for_drone > 0)
                {
                    return true;
                }

                if (fusableItem is SupportDroneWeaponRef && f.fusion_value_for_drone_weapon > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public MysteryBoxRef GetMysteryBoxForFusableItem(EntityRef fusableItem)
        {
            foreach (var box in reference.GetAll<MysteryBoxRef>())
            {
                if (!reference.Get<CategoryRef>(box.Get_category_id()).in_store)
                {
                    continue;
                }

                // The content check runs before IsHiddenInStore, so the more costly visibility
                // test is done only for boxes that hold suitable components.
                if (!CheckMBoxContainsFuseComponents(fusableItem, box))
                {
                    continue;
                }

                if (!IsHiddenInStore(box))
                {
                    return box;
                }
            }
            return null;
        }

        public PVPEventRef GetCurrentEventWithReward(StoreItemRef item)
        {
            if (item is MysteryBoxRef || item is ItemPackRef)
            {
                return null;
            }

            // With no leaderboards service, an empty list is used, so the result is null.
            var openEvents = Env.leaderboards == null ? new List<PVPEventRef>() : Env.leaderboards.GetCurrentPVPEventsRefs();
            if (openEvents.Count > 0)
            {
                foreach (var openEvent in openEvents)
                {
                    // Returns the first open event in which any reward lists this store item.
                    // Boxes and packs never match because of the early return above.
                    if (openEvent.rewards.Exists(r => r.store_items.Contains(item)))
                    {
                        return openEvent;
                    }
                }
            }
            return null;
        }

        public ClanWarSeasonRef GetCurrentClanEventWithReward(StoreItemRef item)
        {
            if (item is MysteryBoxRef || item is ItemPackRef)
            {
                return null;
            }

            if (!Env.clan.rules.HasActiveClanSeason())
            {
                return null;
            }

            // Unlike the PVP lookup, season rewards are matched by store item id, not by the item
            // object.
            var seasonId = Env.clan.rules.GetClanState().seasonRef;
            if (!string.IsNullOrEmpty(seasonId))
            {
                var season = rules.reference.Find<ClanWarSeasonRef>(seasonId);
                if (season != null)
                {
                    var rewards = season.rewards;
                    if (rewards != null && rewards.Exists(r => r.store_item_ids.Contains(item.id)))
                    {
                        return season;
                    }
                }
            }
            return null;
        }

        public bool IsItemInCurrentVIPGoals(StoreItemRef item)
        {
            var currentVIPEvent = PlayRulesVIPEvent.GetCurrentVIPEvent(rules);
            if (currentVIPEvent == null)
            {
                return false;
            }

            // Only rewards at the level of the player's next VIP goal count. Items match by their
            // underlying item id, so another store entry for the same item also matches.
            var level = GetNextVIPGoal();
            if (level == null)
            {
                return false;
            }

            foreach (var storeItem in currentVIPEvent.rewards)
            {
                if (storeItem.level != level.level)
                {
                    continue;
                }
                foreach (var i in storeItem.store_items)
                {
                    if (i.item.id == item.item.id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public ItemPackRef GetItemPackWithContent(StoreItemRef item)
        {
            if (item is MysteryBoxRef || item is ItemPackRef)
            {
                return null;
            }

            // The first pack that is in a store category, contains the item, is not hidden and is
            // available in the store is returned.
            foreach (var pack in reference.GetAll<ItemPackRef>())
            {
                if (!pack.category.in_store)
                {
                    continue;
                }

                if (!pack.storeItems.Contains(item))
                {
                    continue;
                }
                
                if (IsHiddenInStore(pack))
                {
                    continue;
                }

                if (!Env.store.IsItemAvailable(pack))
                {
                    continue;
                }
                
                return pack;
            }
            return null;
        }

        public bool IsItemPackAvailable(ItemPackRef itemPack)
        {
            // A pack counts as available when at least one of its entries is a player weapon the
            // player does not yet own. A pack with no such weapon is unavailable.
            foreach (var storeItem in itemPack.storeItems)
            {
                if (storeItem.item is PlayerWeaponRef && !rules.gameState.Inventory.HasWeapon(storeItem.item.id))
                {
                    return true;
                }
            }
            return false;
        }

        public LimitedTimeOfferRef GetActiveLimitedTimeOffer()
        {
            // The watchdog list is walked from its end. The first limited-time offer found whose
            // two packs both pass IsItemPackAvailable is returned.
            for (int i = rules.gameState.WatchdogItems.Count - 1; i >= 0; i--)
            {
                var item = rules.gameState.WatchdogItems[i];
                var entity = reference.Find<EntityRef>(item.Id);
                if (entity is LimitedTimeOfferRef)
                {
                    var ltoRef = entity as LimitedTimeOfferRef;
                    var itemPack1 = reference.Get<ItemPackRef>(ltoRef.item_pack_1);
                    var itemPack2 = reference.Get<ItemPackRef>(ltoRef.item_pack_2);
                    if (IsItemPackAvailable(itemPack1) && IsItemPackAvailable(itemPack2))
                    {
                        return entity as LimitedTimeOfferRef;
                    }
                }
            }
            return null;
        }

        public void TryToShowOneTimeOffer()
        {
            if (Env.eliteModeTutorial != null && !Env.eliteModeTutorial.CanShowDialogs)
            {
                return;
            }

            // Without a recorded last mission there is nothing to pick offers for, so no offer is
            // shown.
            string lastPlayedMissionID = rules.gameState.LastPlayedMissionID;
            if (string.IsNullOrEmpty(lastPlayedMissionID))
            {
                return;
            }

            var mission = reference.Get<MissionRef>(lastPlayedMissionID);

            // Paying means at least one in-app purchase. A win means the last played mission is
            // also the last completed one. The stored objective result defaults to 0 when it was
            // never saved.
            bool isPayingPlayer = Env.play.rules.gameState.PlayerData.IAPsPurchased > 0;
            bool isVictory = lastPlayedMissionID == Env.play.GetLastCompletedMissionId();
            var lastResult = (ObjectiveResult)PlayerPrefs.GetInt("LastMissionObjectiveResult");

            // A forced offer for this mission skips the forbidden, monetization and result
            // filters. DoShowOTO still checks that it is available.
            OneTimeOfferRef forcedOffer = reference.GetAll<OneTimeOfferRef>()
                .FirstOrDefault(offer => Env.offers.IsOneTimeOfferForced(offer.id) && offer.Get_mission_id() == lastPlayedMissionID);

            if (forcedOffer == null)
            {
                var byMissionOffers = reference.GetAll<OneTimeOfferRef>()
                    .Where(offer => offer.Get_mission_id() == lastPlayedMissionID);

                // Every offer for the mission that passes the filters is passed to DoShowOTO, so
                // one call can open more than one dialog.
                foreach (var offer in byMissionOffers)
                {
                    if (Env.offers.IsOneTimeOfferForbidden(offer.id))
                        continue;

                    bool canUse = false;
                    canUse |= offer.HasMonetized == MonetizationType.Any;
                    canUse |= isPayingPlayer && offer.HasMonetized == MonetizationType.Yes;
                    canUse |= !isPayingPlayer && offer.HasMonetized == MonetizationType.No;
                    
                    if (!canUse)
                        continue;

                    canUse = false;
                    // An offer matches on Any, on Win after a win, or on LoseAny after a loss. If
                    // none of these apply, the switch below tries the specific stored result.
                    canUse |= offer.MissionResultTypes.Contains(MissionResultType.Any);
                    canUse |= isVictory && offer.MissionResultTypes.Contains(MissionResultType.Win);
                    canUse |= !isVictory && offer.MissionResultTypes.Contains(MissionResultType.LoseAny);

                    if (!canUse)
                    {
                        // Example: an offer listing only LoseTime after a TimerExpired result
                        // fails the general checks. TimerExpired then maps to LoseTime, so the
                        // offer is shown. Results not listed in the switch leave canUse false.
                        switch (lastResult)
                        {
                            case ObjectiveResult.Forfeit:
                                canUse = offer.MissionResultTypes.Contains(MissionResultType.LoseForfeit);
                                break;
                            case ObjectiveResult.PlayerDied:
                                canUse = offer.MissionResultTypes.Contains(MissionResultType.LoseDeath);
                                break;
                            case ObjectiveResult.TimerExpired:
                            case ObjectiveResult.BombExploded:
                                canUse = offer.MissionResultTypes.Contains(MissionResultType.LoseTime);
                                break;
                        }
                    }
                    
                    if (!canUse)
                        continue;

                    DoShowOTO(offer, mission.mission_type == MissionType.trial);
                }
            }
            else
            {
                DoShowOTO(forcedOffer, mission.mission_type == MissionType.trial);
            }
        }

        bool DoShowOTO(OneTimeOfferRef offer, bool isTrial)
        {
            // Returns false only when the offer itself is unavailable. A missing or non-addable
            // store item still returns true but shows nothing.
            if (!Env.store.IsItemAvailable(offer))
            {
                return false;
            }

            var storeItem = reference.Get<StoreItemRef>(offer.Get_store_item_id());
            if (storeItem == null)
            {
                return true;
            }

            if (!Env.store.CanBeAdded(storeItem.item.id, string.Empty))
            {
                return true;
            }

            // The recommendation is recorded before the dialog opens. Packs get the pack dialog,
            // and only the item dialog receives the trial flag.
            Env.gameAnalytics.ECO__ITEM_RECOMMENDED(offer.id, storeItem);
            if (storeItem is ItemPackRef)
            {
                OneTimeOfferDialogPack.Create(offer);
            }
            else
            {
                OneTimeOfferDialogItem.Create(offer, isTrial);
            }

            return true;
        }

        public bool IsChapterEarlyUnlockHidden(ChapterRef chapter)
        {
            // The unlock is visible only while the promo is active and the chapter has an unlock
            // item that exists and is not hidden. Every other case returns true, meaning hidden.
            if (rules.IsPromoEarlyUnlockActive(Env.serverTime.UtcNow, chapter))
            {
                var itemId = chapter.Get_unlock_store_item_id();
                if (!InternedString.IsNullOrEmpty(itemId))
                {
                    var storeItem = reference.Find<StoreItemRef>(itemId);
                    if (storeItem != null)
                    {
                        return IsHiddenInStore(storeItem);
                    }
                }
            }
            return true;
        }

        public void TryToShowPresentationEarlyUnlockPopup()
        {
            if (TutorialProps.EarlyUnlockPromotionLocked || !ScreensManager.Exists())
            {
                return;
            }

            var chapters = reference.GetAll<ChapterRef>();
            foreach (var chapter in chapters)
            {
                if (IsChapterEarlyUnlockHidden(chapter))
                {
                    continue;
                }

                // A missing flag reads as 1, so each eligible chapter is shown once. Setting the
                // flag to 0 after the dialog stops it being shown again, and several chapters can
                // each open a dialog in one call.
                var flag = PlayerPrefs.GetInt(EARLY_UNLOCK_PREFIX + chapter.id, 1);
                if (flag <= 0)
                {
                    continue;
                }

                var itemId = chapter.Get_unlock_store_item_id();
                if (InternedString.IsNullOrEmpty(itemId))
                {
                    continue;
                }

                Env.gameAnalytics.ECO__ITEM_RECOMMENDED(chapter.id, reference.Get<StoreItemRef>(itemId));
                EarlyUnlockDialog.Create(chapter);
                PlayerPrefs.SetInt(EARLY_UNLOCK_PREFIX + chapter.id, 0);
            }
        }

        public void CheckConnectionAndInvoke(Action action)
        {
            if (Env.Online)
            {
                // The action runs only while online. Otherwise a warning dialog asks the player to
                // check the connection, and the action is not run.
                action.InvokeEvent();
            }
            else
            {
                StandardDialog.CreateOK(Strings.GetString("LID_WARNING"), Strings.GetString("LID_CHECK_YOUR_CONNECTION"), null);
            }
        }

        /// <summary>
        /// Show story dialog(s) for specified placement
        /// </summary>
        /// <returns>Info about dialog</returns>
        public StoryDialog TryToShowStoryDialog(string missionId, StoryDialogPlacement placement)
        {
            if(TutorialProps.EliteModeTutorialInProgress || TutorialProps.MDUTutorialInProgress || string.IsNullOrEmpty(missionId))
            {
                return null;
            }
            

            // Only the first story dialog matching both the mission and the placement is used.
            var storyDialog = reference.GetAll<StoryDialogRef>().Find(s => s.mission == missionId && s.placement == placement);
            if(storyDialog != null)
            {
                if (placement == StoryDialogPlacement.AfterMission)
                {
                    // After-mission dialogs remember the last mission id they were shown for, so
                    // returning from the same mission again shows nothing. A different mission in
                    // between resets this. Other placements show every time.
                    var lastStoryDialogMissionId = PlayerPrefs.GetString("last_story_dialog_mission_id", string.Empty);
                    if (lastStoryDialogMissionId == missionId)
                    {
                        return null;
                    }

                    PlayerPrefs.SetString("last_story_dialog_mission_id", missionId);
                }

                return StoryDialog.Create(storyDialog);
            }

            return null;
        }

        public void TryToShowCVAOffer()
        {
            if (!ScreensManager.Exists() ||
                TutorialProps.DroneTutorialInProgress || TutorialProps.SupportDroneTutorialInProgress ||
                (TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs) ||
                (TutorialProps.MDUTutorialInProgress && !Env.mduTutorial.CanShowDialogs))
            {
                // When blocked here, the stored offer id is kept, so a later call can still show
                // it.
                return;
            }

            var idStr = PlayerPrefs.GetString(CVA_OFFER_ID);
            try
            {
                if (!string.IsNullOrEmpty(idStr))
                {
                    ADebug.Log("DDD: Play.TryToShowCVAOffer -> " + idStr);

                    var cva = reference.Find<CVAOfferRef>(idStr);
                    if (cva != null)
                    {
                        CVAOfferDialog.Create(cva, CVAOfferDialog.DialogType.WATCH);
                    }
                    else
                    {
                        ADebug.LogError("DDD: CVA offer not found.");
                    }
                }
            }
            catch (Exception e) 
            {
                ADebug.LogError("DDD: Play.TryToShowCVAOffer -> " + e);
            }

            // The stored id is cleared after any attempt, including a missing offer or an
            // exception, so each stored offer is tried only once.
            PlayerPrefs.SetString(CVA_OFFER_ID, string.Empty);
        }

        public void SaveDoubleRewardCVAMission(string missionId)
        {
            // The local rules are updated only in the server response callback, using server time.
            // Currency is rechecked only when the rules report a change; the response body itself
            // is not read.
            Env.cgs.SendCmd_saveDoubleCVAMission(new Cmd_saveDoubleCVAMission.Request.Parameters() { finishedMissionId = missionId },
                response =>
                {
                    if (rules.SaveDoubleRewardCVAMission(missionId, Env.serverTime.UtcNow))
                    {
                        Env.CheckCurrency();
                    }
                });
        }

        public TierCoefficientsRef GetTierCoeffForItemFuse(EntityRef item)
        {
            var tier = 1.0f;
            if (item != null)
            {
                // The item is unwrapped step by step: a store item becomes its item, and a weapon
                // upgrade becomes the weapon it upgrades. A base upgrade supplies its own tier
                // directly. Any other entity takes its tier from GetTierFuse.
                var i = item;

                if (item is StoreItemRef)
                {
                    i = (item as StoreItemRef).item;
                }

                if (i is WeaponUpgradeRef)
                {
                    i = reference.Get<PlayerWeaponRef>((i as WeaponUpgradeRef).upgradable_item_id);
                }

                if (i is BaseUpgradeRef)
                {
                    tier = (i as BaseUpgradeRef).tier;
                    i = null;
                }

                if (i != null)
                {
                    tier = rules.GetTierFuse(i);
                }
            }
            // A null item keeps the default tier 1.0.
            return rules.GetCoeffsByTier(tier);
        }

        public TierCoefficientsRef GetTierCoeffForItem(string itemId)
        {
            return GetTierCoeffForItem(reference.Get<EntityRef>(itemId), null);
        }

        public TierCoefficientsRef GetTierCoeffForItem(EntityRef item, EntityRef mainItem = null)
        {
            var tier = 1.0f;
            if (item != null)
            {
                var i = item;

                if (item is StoreItemRef)
                {
                    i = (item as StoreItemRef).item;
                }

                // A support drone is replaced by its current upgradable level, looked up from the
                // original argument.
                if (i is SupportDroneRef)
                {
                    i = rules.GetCurrentUpgradableLevel<SupportDroneLevelRef>(item, -1);
                }

                if (i is WeaponUpgradeRef)
                {
                    // Weapon upgrades take their tier from mainItem. When mainItem is null, the
                    // tier stays at 1.0.
                    i = mainItem;
                }

                if (i is BaseUpgradeRef)
                {
                    // Example: a base upgrade with tier 2 gives GetCoeffsByTier(2), and GetTier is
                    // skipped because i is set to null.
                    tier = (i as BaseUpgradeRef).tier;
                    i = null;
                }

                if (i != null)
                {
                    tier = rules.GetTier(i);
                }
            }
            return rules.GetCoeffsByTier(tier);
        }

        public void TryToBuy(StoreItemRef item, string currency, long price, Action<StoreItemRef, string, long> buy)
        {
            // The three-argument callback is adapted to the four-argument form, and its extra flag
            // is ignored. Conversion is not requested.
            TryToBuy(item, currency, price, false, (i, c, p, b) => buy(i, c, p), null);
        }

        public void TryToBuy(StoreItemRef item, string currency, long price, bool askForConversion, Action<StoreItemRef, string, long, bool> buy)
        {
            TryToBuy(item, currency, price, askForConversion, buy, null);
        }

        /// <summary>
        /// An item pack is bought as BuyItemPack does, once the purchase checks pass.
        /// </summary>
        public void TryToBuy(ItemPackRef itemPack, string currency, long price)
        {
            // Conversion is always requested. The callback buys the given pack with the currency,
            // price and flag it receives.
            TryToBuy(itemPack, currency, price, true, (i, c, p, w) => BuyItemPack(itemPack, c, p, w));
        }
    }
}
