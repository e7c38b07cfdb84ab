/*
 * Game rules for the player's progression, purchases and PVP play, working against a shared
 * GameState and the IReference data tables. The constructor builds the currency, robot, invasion,
 * trap-evolve, endless-mode and personal sub-rules. It registers three of them, and this object
 * last, as item vendors with StoreRules. AssignGameState can later swap the state, and it pushes
 * the new inventory into the currency and robot rules. Purchase checks run in layers: the
 * string-based CanBuyItem resolves the store item, upgrade and watchdog timer, then calls the
 * entity-based CanBuyItem, which ends in CanAddItem. Experience, PVP win points and IAP purchases
 * change gameState and report changes through the callback receiver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public partial class PlayRules : IItemVendor
    {
        public const long ExpPercentPrecisionCoeff = 1000000000;
        public const int  EndlessModeRewardIndexDivider = 1000;

        /// <summary>
        /// Notified by AddExperience and AddPVPWinPoints with the amount of each change.
        /// </summary>
        private IPlayRulesCallbackReceiver _callbackReceiver;
        private StoreRules _storeRules;
        private EndlessModeRules _endlessModeRules;

        private CurrencyRules _currencyRules;

        /// <summary>
        /// These sub-rules are protected and, except for the robot rules, come from virtual factory
        /// methods, so a derived class can substitute its own versions.
        /// </summary>
        protected PersonalRules _personalRules;
        protected RobotRules _robotRules;
        protected InvasionRules _invasionRules;

        /// <summary>
        /// The order of steps matters. reference and consts are set before any sub-rule is built.
        /// The currency and robot rules must exist before AssignGameState, because it calls
        /// SetInventory on both; otherwise it throws a NullReferenceException.
        /// </summary>
        public PlayRules(IReference iReference, StoreRules storeRules, GameState gameState, IPlayRulesCallbackReceiver callbackReceiver)
        {
            _storeRules = storeRules;

            reference = iReference;
            consts = new PlayRulesConsts(iReference);

            _callbackReceiver = callbackReceiver;

            // CreateCurrencyRules, CreateInvasionRules and CreatePersonalRules are virtual and are
            // called from this constructor. An override therefore runs before the derived class's
            // own constructor body and must not rely on fields that body sets.
            _currencyRules = CreateCurrencyRules();
            _robotRules = new RobotRules(this, iReference);
            _invasionRules = CreateInvasionRules(storeRules, iReference);

            AssignGameState(gameState);

            // The trap evolve rules receive the game state directly and are only kept by
            // StoreRules through AddItemVendor.
            var trapEvolveRules = new TrapEvolveRules(iReference, this);
            trapEvolveRules.SetGameState(gameState);
            storeRules.AddItemVendor(trapEvolveRules);

            _endlessModeRules = new EndlessModeRules(this);
            _personalRules    = CreatePersonalRules();

            storeRules.AddItemVendor(_robotRules);

            // This object is registered as a vendor after the trap evolve and robot rules, so it
            // is the last of the three added here.
            _storeRules.AddItemVendor(this);
        }

        public EndlessModeRules GetEndlessModeRules()
        {
            return _endlessModeRules;
        }

        public CurrencyRules GetCurrencyRules()
        {
            return _currencyRules;
        }

        protected virtual PersonalRules CreatePersonalRules()
        {
            return new PersonalRules(this);
        }

        protected virtual InvasionRules CreateInvasionRules(StoreRules storeRule, IReference iReference)
        {
            return new InvasionRules(this, storeRule, iReference);
        }

        protected virtual CurrencyRules CreateCurrencyRules()
        {
            return new CurrencyRules(reference);
        }

        public PersonalRules GetPersonalRules()
        {
            return _personalRules;
        }

        public RobotRules GetRobotRules()
        {
            return _robotRules;
        }

        public virtual InvasionRules GetInvasionRules()
        {
            return _invasionRules;
        }

        /// <summary>
        /// state must not be null, because gameState.Inventory is read after the swap. When both
        /// the old and new states exist and the old one has a nickname, the nickname and its
        /// changed flag move to the new state, so replacing the state keeps the player's chosen
        /// name.
        /// </summary>
        public void AssignGameState(GameState state)
        {
            string nick = null;
            bool nicknameChanged = false;
            if (state != null && gameState != null)
            {
                nick = gameState.nickname;
                nicknameChanged = gameState.nicknameChanged;
            }

            gameState = state;

            if (nick != null)
            {
                state.nickname = nick;
                state.nicknameChanged = nicknameChanged;
            }

            // Both sub-rules hold the inventory reference themselves, so they must be updated
            // every time the state is replaced.
            _currencyRules.SetInventory(gameState.Inventory);
            _robotRules.SetInventory(gameState.Inventory);
        }

        /// <summary>
        /// The reward is looked up before the purchased items are granted, and its count check sees
        /// the counts from before this purchase. The purchase counter and the spent total use the
        /// IAP's default price, whatever was actually charged. That total later feeds the
        /// minSpentMoney checks for PVP brackets.
        /// </summary>
        public void PurchaseIAP(IAPRef iap)
        {
            float iapPrice = iap.Get_default_price();
            IAPRewardRef iapReward = GetIAPRewardRef(iap);

            gameState.PlayerData.IAPsPurchased++;
            gameState.PlayerData.RealMoneySpent += iapPrice;

            StoreItemRef sir = reference.Get<StoreItemRef>(iap.Get_store_item_id());

            // A pack is unrolled, and each of its store items is granted on its own, with the
            // pack's id as the source. Any other store item is granted as is.
            if (sir is ItemPackRef)
            {
                foreach (StoreItemRef item in (sir as ItemPackRef).storeItems)
                {
                    _storeRules.AddStoreItemGeneric(item, true, true, EventSource.IAP, sir.id);
                }
            }
            else
            {
                _storeRules.AddStoreItemGeneric(sir, true, true, EventSource.IAP, sir.id);
            }

            if (iapReward != null)
            {
                GiveIAPPurphaseReward(iapReward);
            }
        }

        /// <summary>
        /// Grants every item of the reward pack, then records the reward id. That record is what
        /// RewardCountAcceptable counts against the reward's limit.
        /// </summary>
        private void GiveIAPPurphaseReward(IAPRewardRef reward)
        {
            ItemPackRef pack = reference.Get<ItemPackRef>(reward.pack_id);

            foreach (StoreItemRef item in pack.storeItems)
            {
                _storeRules.AddStoreItemGeneric(item, true, true, EventSource.IAP, pack.id);
            }

            gameState.IAPRewards.RewardWasGiven(reward.id);
        }

        public IAPRewardRef GetIAPRewardRef(IAPRef iap)
        {
            if (iap.rewardRef != null && CanGiveReward(iap.rewardRef))
            {
                return iap.rewardRef;
            }
            return null;
        }

        /// <summary>
        /// Eligibility depends only on the per-reward count limit.
        /// </summary>
        bool CanGiveReward(IAPRewardRef rewardRef)
        {
            return RewardCountAcceptable(rewardRef);
        }

        /// <summary>
        /// True only when the pack exists in the reference data and StoreRules reports it as
        /// available.
        /// </summary>
        bool RewardPackAvailable(IAPRewardRef rewardRef)
        {
            ItemPackRef pack = reference.Get<ItemPackRef>(rewardRef.pack_id);
            return pack != null && _storeRules.IsItemAvailable(pack);
        }

        /// <summary>
        /// A count of 0 means no limit. Otherwise the reward is allowed while the given count is
        /// below count. For example, with count 2 the reward is allowed after 0 or 1 grants and
        /// refused after 2.
        /// </summary>
        bool RewardCountAcceptable(IAPRewardRef rewardRef)
        {
            return (rewardRef.count == 0) ||
                   (gameState.IAPRewards.GetRewardGivenCount(rewardRef.id) < rewardRef.count);
        }

        public int GetPlayerLevel()
        {
            return gameState.PlayerData.Level;
        }

        public int GetPlayerLevelPercent()
        {
            return gameState.PlayerData.LevelPercent;
        }

        public PlayerLevelRef GetPlayerLevelRef()
        {
            return GetPlayerLevelRef(reference, gameState.PlayerData.Level);
        }

        public RewardRef GetLevelUpReward(int level)
        {
            return GetLevelUpReward(reference, level);
        }

        static RewardRef GetLevelUpReward(IReference reference, int level)
        {
            return GetPlayerLevelRef(reference, level).level_reward;
        }

        /// <summary>
        /// Linear search over all level refs; returns null when no level has that index.
        /// </summary>
        public static PlayerLevelRef GetPlayerLevelRef(IReference reference, int level)
        {
            return reference.GetAll<PlayerLevelRef>().Find(lev => lev.level_index == level);
        }

        /// <summary>
        /// Picks the non-hidden level with the largest level_experience. On a tie it keeps the
        /// first one found, and it returns null when no levels exist or all are hidden.
        /// </summary>
        public PlayerLevelRef GetMaxlevel()
        {
            PlayerLevelRef result = null;
            foreach (var lvlRef in reference.GetAll<PlayerLevelRef>())
            {
                if (lvlRef.Get_hidden())
                {
                    continue;
                }
                if (result == null || lvlRef.level_experience > result.level_experience)
                {
                    result = lvlRef;
                }
            }
            return result;
        }

        public LevelData SetLevelByExp(int experience)
        {
            return InventoryUtils.SetLevelByExp(experience, reference);
        }

        /// <summary>
        /// Turns the stored level and percent back into total experience, adds the gain, and
        /// recomputes both from the new total. For example, going from level 3 to level 5 runs the
        /// loop for 4 and 5. Each of those levels gets its analytics event, its level-up reward if
        /// one exists, and a limited-time offer check.
        /// </summary>
        public void AddExperience(int experience, DateTime now)
        {
            int oldLevel = GetPlayerLevel();

            int oldExp = GetPlayerExpNew(GetPlayerLevel(), GetPlayerLevelPercent());
            int newExp = oldExp + experience;
            LevelData data = SetLevelByExp(newExp);

            gameState.PlayerData.Level         = data.level;
            gameState.PlayerData.LevelPercent  = data.levelPercent;

            int newLevel = GetPlayerLevel();

            if (newLevel > oldLevel)
            {
                for (int i = oldLevel + 1; i <= newLevel; i++)
                {
                    Env.gameAnalytics.PROG__LEVEL_UP(i);

                    RewardRef rewardRef = GetLevelUpReward(i);
                    if (rewardRef != null)
                    {
                        GiveReward(rewardRef, now, EventSource.Game);
                    }
                    CheckForNewLimitedTimeOffersForLevel(i, now);
                }

                //reset win streak in pvp due to level up
                gameState.consecutivePvpFinds = 0;
            }

            // newExp minus oldExp equals the experience argument, so the receiver gets the raw
            // gain even when no level changed.
            _callbackReceiver.OnExperienceChanged(newExp - oldExp);
        }

        /// <summary>
        /// Zero changes nothing and sends no callback. Negative values are applied and reported
        /// like positive ones.
        /// </summary>
        public void AddPVPWinPoints(int pointsToAdd)
        {
            if (pointsToAdd != 0)
            {
                gameState.pvpWinPoints += pointsToAdd;
                _callbackReceiver.OnPVPWinPointsChanged(pointsToAdd);
            }
        }

        /// <summary>
        /// Server-side check that a client's purchase request matches the reference data: item
        /// kind, chapter lock, level lock, the exact price and the player's funds. Any mismatch
        /// returns false.
        /// </summary>
        public bool CanBuyItem(string storeItemId, string itemId, string mainItemId, string currency, long price,
                               bool allowConversion, DateTime currentTime, TierCoefficientsRef coeffsRef)
        {
            StoreItemRef sItem = reference.Get<StoreItemRef>(storeItemId);
            if (sItem.item is IClanItem)
                return false;
            if (sItem.item is TrapRef) //cannot be purchased, only evolved
                return false;
            if (IsStoreItemLockedByChapter(sItem, currentTime))
                return false;
            
            // itemName is the key for the watchdog timer lookup. It starts as the store item id
            // and is replaced for weapon upgrades by a key built from the weapon and the upgrade.
            string itemName = sItem.id;

            EntityRef checkedItemRef = sItem.item;
            EntityRef combinedItemCheckRef = sItem.item;

            bool IAPslashIncentivised = false;

            // A WeaponUpgradeEntityRef store item is generic, so the actual upgrade and weapon
            // come from the itemId and mainItemId arguments.
            if (sItem.item is WeaponUpgradeEntityRef)
            {
                checkedItemRef = reference.Get<WeaponUpgradeRef>(itemId);
                combinedItemCheckRef = reference.Get<PlayerWeaponRef>(mainItemId);
                itemName = GetWatchdogItemIdForWeaponUpgrade(combinedItemCheckRef as PlayerWeaponRef, checkedItemRef as WeaponUpgradeRef);
            }
            else if (sItem.item is WeaponUpgradeRef)
            {
                WeaponUpgradeRef upgrade = (WeaponUpgradeRef) checkedItemRef;

                combinedItemCheckRef = reference.Get<PlayerWeaponRef>(upgrade.upgradable_item_id);

                // For a whole-tier upgrade, a client price equal to the cost of upgrading the
                // entire tier sets IAPslashIncentivised. That flag later lets the price differ
                // from the store item's own price.
                if (combinedItemCheckRef != null && upgrade.parameter_id == UpgradeType.weapon_upgrade_whole_tier)
                {
                    long priceOfAll = GetPriceOfUpgradeAll((PlayerWeaponRef) combinedItemCheckRef, upgrade.tier);
                    IAPslashIncentivised = priceOfAll == price;
                }

                itemName = GetWatchdogItemIdForWeaponUpgrade(combinedItemCheckRef as PlayerWeaponRef, upgrade);
            }
            else if (sItem.item is BaseUpgradeRef)
            {
                BaseUpgradeRef upgrade = checkedItemRef as BaseUpgradeRef;
                combinedItemCheckRef = reference.Get<BaseUnitSetRef>(upgrade.upgradable_item_id);
            }
            // Paying in the time-conversion currency for a store item with a timer means buying
            // out time rather than the item.
            bool isConvertingTimeToCurrency = currency == _currencyRules.GetTimeConversionCurrency() && sItem.Get_timer() > 0;

            if (!CanBuyItem(checkedItemRef, combinedItemCheckRef, sItem, false))
                return false;
            WatchdogItem existing = GetWatchdogItem(itemName);
            // While an upgrade already has a watchdog timer, only the time-conversion currency may
            // be used for it, so a second copy cannot be bought in any other currency.
            if (checkedItemRef is UpgradeRef && existing != null && currency != _currencyRules.GetTimeConversionCurrency())
            {
                return false;
            }

            long convertedTime = 0;
            // The remaining seconds of the running timer are priced by GetConvertedTimePrice. For
            // example, an expiration 90 seconds after currentTime is priced as
            // GetConvertedTimePrice(90).
            bool timeConversionExists = isConvertingTimeToCurrency && existing != null;
            if (timeConversionExists)
            {
                convertedTime = GetConvertedTimePrice((int)(existing.ExpirationTime - currentTime).TotalSeconds);
            }

            int pLevel = GetPlayerLevel();
            if (timeConversionExists)
            {
                // For a time buyout, the remaining time must still have a positive price, and only
                // the currency's lock level is checked. The store item's own price in that
                // currency is not required to be positive here.
                if (convertedTime <= 0 || GetLock(sItem, currency) > pLevel)
                    return false;
            }
            else if (IsPurchaisingLocked(sItem, currency, pLevel))
            {
                return false;
            }

            long refPrice = GetPrice(sItem, currency);

            // A time buyout needs a positive client price at least equal to the converted time. A
            // normal purchase needs a positive reference price that the client matches exactly,
            // unless the whole-tier case applies. For example, with a reference price of 500, a
            // request at 400 fails.
            if (timeConversionExists)
            {
                if (convertedTime > price || price <= 0)
                    return false;
            }
            else
            {
                if (refPrice <= 0)
                    return false;

                if (!IAPslashIncentivised && refPrice != price)
                    return false;
            }
            // With conversion allowed, a shortfall may be covered from the default conversion
            // currency. Otherwise the player must hold the full price.
            if ((allowConversion && !HasEnoughCurrencyWithConversion(currency, price, coeffsRef)) ||
                (!allowConversion && !HasEnoughCurrency(currency, price)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The string-based overload passes shouldCheckLevel as false because it does its own
        /// per-currency lock checks. A weapon upgrade is valid only for the store item mapped to
        /// that weapon and upgrade pair; any other item must be the store item's own entity. Armor
        /// the player already owns is refused.
        /// </summary>
        public bool CanBuyItem(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItem, bool shouldCheckLevel)
        {
            if (buyingItem is IClanItem)
                return false;
            if (buyingItem is TrapRef) //cannot be purchased, only evolved
                return false;

            if (shouldCheckLevel && _storeRules.IsPurchaisingLocked(sItem))
                return false;

            if (buyingItem is WeaponUpgradeRef)
            {
                StoreItemRef storeRef =
                    GetStoreItemForWeaponUpgrade(mainItem as PlayerWeaponRef, buyingItem as WeaponUpgradeRef);

                if (storeRef.id != sItem.id)
                    return false;
            }
            else if (buyingItem.id != sItem.item.id)
                return false;

            if (gameState.Inventory.HasArmor(buyingItem.id))
                return false;
            return CanAddItem(buyingItem.id, mainItem.id);
        }

        /// <summary>
        /// A weapon must list the upgrade among its own upgrades. Any other upgradable item must
        /// match the upgrade's upgradable_item_id. Both cases then defer to IsUpgradeAvailable.
        /// </summary>
        public bool CanAddUpgradeItem(EntityRef upgradableItemRef, UpgradeRef upgradeRef)
        {
            if (upgradableItemRef is PlayerWeaponRef)
            {
                var weapon = upgradableItemRef as PlayerWeaponRef;
                if (!weapon.upgrades.Contains(upgradeRef as WeaponUpgradeRef))
                    return false;
            }
            else if (upgradeRef.upgradable_item_id != upgradableItemRef.id)
                return false;

            return IsUpgradeAvailable(upgradableItemRef.id, upgradeRef.id);
        }

        /// <summary>
        /// Dispatches on the entity's type, and the order of the checks matters. Clan items are
        /// refused before the always-addable check, so an entity that is both is still refused. An
        /// id that Find does not resolve fails every type test and returns false, as does any type
        /// not listed.
        /// </summary>
        public bool CanAddItem(string id, string mainItemId = "")
        {
            var refR = reference.Find<EntityRef>(id);

            if (refR is IClanItem)
                return (false);

            if (refR is CraftPartRef)
                return CanBeAddedCraftingPart(refR as CraftPartRef);

            if (refR is IAlwaysAddableRef)
                return (true);

            if (refR is VaultCurrencyPercentRef)
                return (true);

            if (refR is WeaponRef)
                return gameState.Inventory.CanWeaponBeAdded(id);

            if (refR is SupportDroneRef)
                return (true);

            if (refR is BaseUnitSetRef)
                return gameState.Inventory.CanBaseUnitSetBeAdded(id);

            // An upgrade can only be judged against the item it upgrades, so an empty mainItemId,
            // the default, refuses it.
            if (refR is UpgradeRef)
            {
                if (string.IsNullOrEmpty(mainItemId))
                    return false;

                var mainItem = reference.Find<EntityRef>(mainItemId);

                return CanAddUpgradeItem(mainItem, refR as UpgradeRef);
            }

            if (refR is EarlyUnlockItemRef)
                return (gameState.Inventory.CanBeEarlyUnlockItemAdded(id));

            if (refR is PVPEventLeagueRef)
                return (true);

            if (refR is PlayerBodySkinRef)
                return gameState.Inventory.CanBodySkinBeAdded(id);

            // trap progression
            if (refR is TrapRef)
                return (true);

            if (refR is RobotRef)
                return (true);
            if (refR is RobotEvolveRef)
                return (true);

            return (false);
        }

        /// <summary>
        /// A store item is locked only when it names a chapter, that chapter exists, and the
        /// chapter's early-unlock promo is still active.
        /// </summary>
        public bool IsStoreItemLockedByChapter(StoreItemRef item, DateTime now)
        {
            if (String.IsNullOrEmpty(item.Get_locked_by_chapter()))
                return (false);
            ChapterRef chRef = reference.Find<ChapterRef>(item.Get_locked_by_chapter());
            if (chRef != null)
                return (IsPromoEarlyUnlockActive(now, chRef));
            return (false);
        }

        /// <summary>
        /// Active only while the chapter's UTC unlock date is still ahead, the chapter is not
        /// flagged promo, an early-unlock item exists for it, and the player does not own that item
        /// yet.
        /// </summary>
        public bool IsPromoEarlyUnlockActive(DateTime now, ChapterRef chapter)
        {
            if (chapter.Get_unlock_date_utc() <= now || chapter.Get_promo())
                return (false);
            List<EarlyUnlockItemRef> iRefs = reference.GetAll<EarlyUnlockItemRef>();
            EarlyUnlockItemRef iRef = iRefs.Find(i => i.chapter_id == chapter.id);
            if (iRef != null && !gameState.Inventory.HasItem((string) iRef.id))
                return (true);
            return false;
        }

        /// <summary>
        /// Locked only when both the main and secondary currencies are locked. One usable currency
        /// is enough to allow a purchase.
        /// </summary>
        public bool IsPurchaisingLocked(StoreItemRef item)
        {
            int playerLevel = GetPlayerLevel();
            string secondaryCurrency = item.GetSecondaryPriceCurrency();
            return (IsPurchaisingLocked(item, item.GetMainPriceCurrency(), playerLevel)
                    && IsPurchaisingLocked(item, secondaryCurrency, playerLevel));
        }

        /// <summary>
        /// A currency is locked when the item has no positive price in it, or when its lock level
        /// is above the player's level. For example, a lock of 10 blocks a level-9 player.
        /// </summary>
        public bool IsPurchaisingLocked(StoreItemRef item, string currency, int playerLevel)
        {
            return (GetPrice(item, currency) <= 0 || GetLock(item, currency) > playerLevel);
        }

        public bool HasEnoughCurrency(string currency, long price)
        {
            return (GetLackOfCurrency(currency, price) <= 0);
        }

        /// <summary>
        /// When short, the missing amount is converted from the purchase currency into the default
        /// conversion currency, and the player must hold that converted sum. For example, with a
        /// price of 100 and 70 held, a lack of 30 is converted and checked.
        /// </summary>
        public bool HasEnoughCurrencyWithConversion(string currency, long price, TierCoefficientsRef coeffsRef)
        {
            if (HasEnoughCurrency(currency, price))
            {
                return true;
            }

            long lack = GetLackOfCurrency(currency, price);
            string defConversionCurrency = GetCurrencyRules().GetDefaultConversionCurrency();
            return CanConvertCurrency(currency, defConversionCurrency, lack, coeffsRef);
        }

        /// <summary>
        /// Fails outright when IsConvertionAvailable rejects the currency pair or amount.
        /// </summary>
        public bool CanConvertCurrency(string fromCurrency, string toCurrency, long amount, TierCoefficientsRef coeffsRef)
        {
            if (IsConvertionAvailable(fromCurrency, toCurrency, amount))
            {
                long result = GetConvertedValue(fromCurrency, coeffsRef, toCurrency, amount);
                return HasEnoughCurrency(toCurrency, result);
            }
            return false;
        }

        /// <summary>
        /// Clamped at zero, so a surplus counts as no shortfall.
        /// </summary>
        public long GetLackOfCurrency(string currency, long price)
        {
            long diff = price - GetCurrencyRules().GetCurrencyAmount(currency);
            return (diff <= 0 ? 0 : diff);
        }

        /// <summary>
        /// Support drones take the value from the level ref that GetCurrentUpgradableLevel returns
        /// with an offset of -1. Drone weapons use their own fuse tier, other star-rated items use
        /// their stars, and anything else gets 1. The drone checks come before IStarsRef, so their
        /// own fields win.
        /// </summary>
        public float GetTierFuse(EntityRef item)
        {
            if (item is SupportDroneRef) //used to determine the fuse cost of icrementing the upgrade level....
            {
                var levelAfterUpgrade = GetCurrentUpgradableLevel<SupportDroneLevelRef>(item, -1);
                return levelAfterUpgrade.tier_for_fuse_conversion_formula;
            }
            if (item is SupportDroneWeaponRef)
            {
                return (item as SupportDroneWeaponRef).tier_for_fuse_conversion_formula;
            }
            if (item is IStarsRef)
            {
                return (item as IStarsRef).stars;
            }
            return 1;
        }

        /// <summary>
        /// Same dispatch as GetTierFuse, but it reads the formula tier fields, and it expects a
        /// drone level ref rather than the drone itself.
        /// </summary>
        public float GetTier(EntityRef item)
        {
            if (item is SupportDroneLevelRef) //used for determing power level and upgrade cost of the active item
            {
                return (item as SupportDroneLevelRef).tier_for_formula;
            }
            if (item is SupportDroneWeaponRef)
            {
                return (item as SupportDroneWeaponRef).tier_for_formula;
            }
            if (item is IStarsRef)
            {
                return (item as IStarsRef).stars;
            }
            return 1;
        }

        /// <summary>
        /// Event-specific brackets replace the generic ones entirely when at least one exists. A
        /// null event_id matches brackets whose specialEventID is null. Returns null when the
        /// player qualifies for no bracket.
        /// </summary>
        public PVPEventBracketRef GetLeaderboardBracketForEvent(string event_id)
        {
            List<PVPEventBracketRef> all_refs = reference.GetAll<PVPEventBracketRef>();

            // Try to find specific brackets first
            List<PVPEventBracketRef> qualifying_refs = all_refs.FindAll(b => string.Equals(b.specialEventID, event_id));

            // Then find generic brackets that can be applied with the event.
            List<PVPEventBracketRef> generic_refs = all_refs.FindAll(b => string.IsNullOrEmpty(b.specialEventID));

            // Choose to use generic
            List<PVPEventBracketRef> to_iterate = qualifying_refs.Count > 0 ? qualifying_refs : generic_refs;

            List<PVPEventBracketRef> qualifiedBrackets = new List<PVPEventBracketRef>();
            // Filter out event brackets that player qualifies for
            foreach (PVPEventBracketRef bracketRef in to_iterate)
            {
                // Every bracket needs enough win points and real money spent. A bracket with a
                // parent-event AP minimum also needs the parent event to be the current or the
                // last finished event.
                if (bracketRef.minVP <= gameState.pvpWinPoints && bracketRef.minSpentMoney <= gameState.PlayerData.RealMoneySpent)
                {
                    // Bracket Requires Specific AP in a specific event
                    if (bracketRef.minAPInParentEvent > 0)
                    {
                        bool currentEventMatches = (!string.IsNullOrEmpty(gameState.PlayerData.CurrentEventName) &&
                                                   string.Equals(gameState.PlayerData.CurrentEventName, bracketRef.parentEventID));

                        bool lastEventMatches    = string.Equals(gameState.PlayerData.LastFinishedEventName, bracketRef.parentEventID);

                        if (currentEventMatches || lastEventMatches)
                        {
                            int parentEvent_AP = 0;
                            // Current AP is used only when it is positive and the current event
                            // matches. Otherwise the AP from the last finished event is used, even
                            // when the current event is the one that matched.
                            if (gameState.AP > 0 && currentEventMatches)
                            {
                                parentEvent_AP = gameState.AP;
                            }
                            else
                            {
                                parentEvent_AP = gameState.PlayerData.APInLastFinishedEvent;
                            }

                            if (bracketRef.minAPInParentEvent <= parentEvent_AP)
                            {
                                qualifiedBrackets.Add(bracketRef);
                            }
                        }
                    }
                    else
                    {
                        qualifiedBrackets.Add(bracketRef);
                    }
                }
            }

            // Select the highest priced bracket
            PVPEventBracketRef matchingEventBracketRef = null;
            // Picks the strictest bracket by comparing the AP minimum first, then the money
            // minimum, then the VP minimum; ties keep the earlier bracket. For example, a bracket
            // with an AP minimum of 500 beats one with 0 AP and a money minimum of 10.
            foreach (PVPEventBracketRef bracketRef in qualifiedBrackets)
            {
                if (matchingEventBracketRef == null || bracketRef.minAPInParentEvent > matchingEventBracketRef.minAPInParentEvent ||
                    (bracketRef.minAPInParentEvent == matchingEventBracketRef.minAPInParentEvent && bracketRef.minSpentMoney > matchingEventBracketRef.minSpentMoney) ||
                    (bracketRef.minAPInParentEvent == matchingEventBracketRef.minAPInParentEvent && bracketRef.minSpentMoney == matchingEventBracketRef.minSpentMoney && bracketRef.minVP > matchingEventBracketRef.minVP))
                {
                    matchingEventBracketRef = bracketRef;
                }
            }
            return matchingEventBracketRef;
        }

        /// <summary>
        /// Returns -1 when a bracket event's score is below the reference threshold, meaning no
        /// reward. Otherwise it returns the rank unchanged.
        /// </summary>
        public long CheckForRewards(long value, long entryValueRank, string eventId)
        {
            // Is this event or player qualified for rewards?
            var matchingEvent_ref = reference.Find<PVPEventRef>(eventId);
            if (matchingEvent_ref != null && matchingEvent_ref.eventType == EventType.PVPBracketEvent)
            {
                var min_req_points = RefUtils.GetInt(reference, "qualification_pvp_bracketed_event_points");
                if (value < min_req_points)
                {
                    return -1;
                }
            }
            // NOTE: This is ONLY set reward Rank
            //       invasion rewards are in InvasionRules calculations.
            return entryValueRank;
        }

        /// <summary>
        /// Matchmaking power is the larger of the best assault power and the best heavy power
        /// scaled by the heavy multiplier, with the scaled value truncated. For example, assault
        /// 1200 and heavy 1000 with a multiplier of 1.5 give 1500.
        /// </summary>
        public long GetPowerForMatchShortRange()
        {
            long assaultPower = GetMaxPowerFromWeapons(WeaponType.Assault);
            long heavyPower = (int)(GetMaxPowerFromWeapons(WeaponType.Heavy) * consts.heavyMMMultiplayer);
            return Math.Max(assaultPower, heavyPower);
        }

        /// <summary>
        /// Uses the opponent's own upgrade data rather than this player's inventory.
        /// </summary>
        public long GetPowerForOpponentWeapon(PlayerWeaponRef iPowerRef, UpgradesData weaponUpgrades)
        {
            List<UpgradeRef> uRefs = InventoryUtils.GetUpgradesRef<UpgradeRef>(reference, weaponUpgrades);
            return InventoryUtils.GetPlayerWeaponPower(iPowerRef, uRefs);
        }

        /// <summary>
        /// Same rule as the short-range power, using sniper and energy weapons with the energy
        /// multiplier.
        /// </summary>
        public long GetPowerForMatchLongRange()
        {
            long sniperPower = GetMaxPowerFromWeapons(WeaponType.Sniper);
            long energyPower = (int)(GetMaxPowerFromWeapons(WeaponType.Energy) * consts.energyMMMultiplayer);
            return Math.Max(sniperPower, energyPower);
        }

        /// <summary>
        /// The base tier comes from the upgrades themselves, and the parameter is then read at that
        /// tier.
        /// </summary>
        double GetBaseUpgradesValue(UpgradeType type, UpgradesData upgrades)
        {
            int baseTier = InventoryUtils.GetBaseTier(reference, upgrades);
            return InventoryUtils.GetBaseParameter(reference, type, baseTier, upgrades);
        }

        int GetAILevel(UpgradesData upgrades)
        {
            return (int)GetBaseUpgradesValue(UpgradeType.base_parameter_ai_level, upgrades);
        }

        int GetSentryGunLevel(UpgradesData upgrades)
        {
            return (int)GetBaseUpgradesValue(UpgradeType.base_parameter_sentry_gun_level, upgrades);
        }

        /// <summary>
        /// Base health from upgrades plus the health bonus of the given player level, truncated to
        /// int.
        /// </summary>
        int GetPlayerHealth(UpgradesData upgrades, PlayerLevelRef playerLevelRef)
        {
            double result = GetBaseUpgradesValue(UpgradeType.base_parameter_player_health, upgrades);
            result += playerLevelRef.level_health;
            return (int)result;
        }

        /// <summary>
        /// Returns 0 when the player has no weapon of this type.
        /// </summary>
        long GetMaxPowerFromWeapons(WeaponType wType)
        {
            long result = 0;
            List<PlayerWeaponRef> pwRefs = InventoryUtils.GetListWeaponsOfType(reference, gameState.Inventory, wType);
            foreach (PlayerWeaponRef pwRef in pwRefs)
            {

                long param = InventoryUtils.GetPower<PlayerWeaponRef>(reference, pwRef, gameState.Inventory);


                if (param > result)
                {
                    result = param;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first box in list order that StoreRules reports as available, or null if
        /// none is.
        /// </summary>
        public MysteryBoxRef GetAvailableMysteryBox(List<string> mb_ids)
        {
            foreach( var mb_id in mb_ids )
            {
                MysteryBoxRef mystery_box = reference.Get<MysteryBoxRef>( mb_id );
                if( _storeRules.IsItemAvailable( mystery_box ) )
                {    
                    return mystery_box;
                }
            }
            return null;
        }

        
    }
}
