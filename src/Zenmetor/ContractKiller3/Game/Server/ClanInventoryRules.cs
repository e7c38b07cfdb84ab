/*
 * Decides whether clan items may be bought, added, crafted, equipped or shown, and puts bought
 * maps and countables into the clan inventory. The constructor registers the instance with
 * StoreRules as an item vendor. Membership and clan level come through ClanRules, while store
 * items, prices and currency checks come through PlayRules. Clan state is re-read on every access
 * through _clanState, which is null outside a clan, so most members test IsInClan first. Adding a
 * map or countable notifies the injected listener with the id, amount and event source.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class ClanInventoryRules : IItemVendor
    {
        protected readonly ClanRules _clanRules;
        protected readonly PlayRules _playRules;
        protected readonly StoreRules _storeRules;
        protected readonly ClanWarsDefenderRules _defenderRules;

        private IClanInventoryListener _clanInventoryListener;
        
        public ClanInventoryRules(PlayRules playRules, ClanRules clanRules, ClanWarsDefenderRules defenderRules, StoreRules storeRules, IClanInventoryListener clanInventoryListener)
        {
            _playRules = playRules;
            _clanRules = clanRules;
            _defenderRules = defenderRules;
            _storeRules = storeRules;
            _clanInventoryListener = clanInventoryListener;

            // The store can call back into this instance from here on; all fields are assigned
            // before this line.
            storeRules.AddItemVendor(this);
        }

        public ClanInventoryData GetClanInventory()
        {
            // Precondition: the player must be in a clan, because _clanState is null otherwise.
            return _clanState.clanInventory;
        }

        public bool IsItemLockedByClanLevel(string id, int inventoryIndex)
        {
            var clanLevel = GetClanLevelToUnlockItem(id);
            // Locked only when the item needs a positive clan level, the player is in a clan and
            // that level exceeds the clan's. For example, a requirement of 5 at clan level 3 gives
            // true, and a requirement of 0 gives false. inventoryIndex is not read.
            return clanLevel > 0 && _clanRules.IsInClan() && (clanLevel > _clanRules.GetClanLevel());
        }

        public bool CanItemBeEquipped(string id, int inventoryIndex)
        {
            return !IsItemLockedByClanLevel(id, inventoryIndex);
        }

        public bool CanEquipMapToBase(string mapId)
        {
            // Players outside a clan cannot equip maps, and this guard also keeps GetClanInventory
            // from reading null state.
            if (!_clanRules.IsInClan())
                return false;
            
            return GetClanInventory().CanEquipMapToBase(mapId);
        }

        public virtual void EquipMapToBase(string mapId)
        {
            // Equipping is gated by StoreRules with index -1, not by CanEquipMapToBase above, and
            // a refusal returns silently.
            if (!_storeRules.CanItemBeEquipped(mapId, -1))
                return;
            
            GetClanInventory().EquipMapToBase(mapId);
        }

        public void BuyClanItem(StoreItemRef storeItem)
        {
            // Maps are tested before ICountableRef, and any other item type is ignored; the event
            // source is always ClanStore.
            if (storeItem.item is ClanWarFieldRef)
            {
                AddBoughtBaseMap((string)storeItem.item.id, EventSource.ClanStore);
            }
            else if (storeItem.item is ICountableRef)
            {
                AddBoughtCountable((string)storeItem.item.id, storeItem.Get_amount(), EventSource.ClanStore);
            }
        }

        protected virtual void AddBoughtBaseMap(string mapId, EventSource eventSource)
        {
            GetClanInventory().AddBaseMap(mapId);
            // A map is reported to the listener as an amount of 1.
            _clanInventoryListener.OnClanItemAdded(mapId, 1, eventSource);
        }

        public virtual void AddBoughtCountable(string countableId, long amount, EventSource eventSource)
        {
            GetClanInventory().AddCountableItem(countableId, amount);
            _clanInventoryListener.OnClanItemAdded(countableId, amount, eventSource);
        }

        public int GetClanLevelToUnlockItem(string id)
        {
            var item = _playRules.GetStoreItemOf(id);
            // Items without a store entry need clan level 0, which IsItemLockedByClanLevel treats
            // as unlocked.
            return item == null ? 0 : item.GetRequiredClanLevel();
        }

        public bool IsPurchaisingLocked(StoreItemRef item)
        {
            // Outside a clan the level counts as 0, so any positive level requirement locks the
            // item.
            var clanLevel = _clanRules.IsInClan() ? _clanRules.GetClanLevel() : 0;
            var secondaryPriceCurrency = item.GetSecondaryPriceCurrency();
            // The item is locked only when both its main and its secondary currency are locked, so
            // one usable currency unlocks it.
            return IsPurchaisingClanLocked (item, item.GetMainPriceCurrency (), clanLevel)
                && IsPurchaisingClanLocked (item, secondaryPriceCurrency, clanLevel);
        }

        public bool IsPurchaisingClanLocked(StoreItemRef item, string currency, int clanLevel)
        {
            // A currency is locked when the item has no positive price in it, or when the larger
            // of the required clan level and the secondary price lock exceeds the clan level. For
            // example, required 2, secondary lock 4 and clan level 3 give max 4 > 3, so it is
            // locked.
            return PlayRules.GetPrice(item, currency) <= 0 ||
                Math.Max(item.GetRequiredClanLevel(), item.GetSecondaryPriceClanLevelLock()) > clanLevel;
        }

        public virtual bool AddStoreItem(StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride)
        {
            // Nothing is added outside a clan, and only IClanItem types pass the next check.
            if (!_clanRules.IsInClan())
            {
                return false;
            }

            var item = storeItem.item;
            if (!(item is IClanItem))
            {
                return false;
            }

            if (item is ClanWarFieldRef)
            {
                AddBoughtBaseMap((string)item.id, eventSource);
                return true;
            }

            // Traps are accepted but nothing is added to the inventory and the listener is not
            // called.
            if (item is TrapRef)
            {
                return true;
            }

            if (item is ICountableRef)
            {
                AddBoughtCountable((string)item.id, storeItem.Get_amount(), eventSource);
                return true;
            }

            // Clan items of any other type are refused.
            return false;
        }

        public bool CanBuyItem(string storeItemId, string itemId, string mainItemId, string currency, long price, bool allowConversion, DateTime currentTime, TierCoefficientsRef coeffsRef)
        {
            var item = _playRules.reference.Get<StoreItemRef>(storeItemId);

            if (!(item.item is IClanItem))
                return false;

            if (_playRules.IsStoreItemLockedByChapter(item, currentTime))
                return false;

            // Passes false for shouldCheckLevel, so the StoreRules purchase lock is not checked in
            // that overload.
            if (!CanBuyItem(item.item, null, item, false))
                return false;

            long convertedTime = 0;
            var watchdogItem = _playRules.GetWatchdogItem(storeItemId);
            // Time conversion applies only when paying in the time-conversion currency for an item
            // that has a timer, and only when a watchdog entry exists for the store item.
            bool isTimeConvertibleItem = currency == _playRules.GetCurrencyRules().GetTimeConversionCurrency() && item.Get_timer() > 0;
            var isTimeUnlockable = isTimeConvertibleItem && watchdogItem != null;
            if (isTimeUnlockable && watchdogItem != null)
            {
                // Seconds left until the watchdog expiry, truncated to int; an expiry already past
                // gives a negative value and so a non-positive converted price.
                var timeRemains = (int) (watchdogItem.ExpirationTime - currentTime).TotalSeconds;
                convertedTime = _playRules.GetConvertedTimePrice(timeRemains);
            }

            var playerLvl = _playRules.GetPlayerLevel();

            if (isTimeUnlockable)
            {
                // A time unlock needs a positive converted price and a currency lock no higher
                // than the player level; otherwise the normal purchase lock applies.
                if (convertedTime <= 0 || PlayRules.GetLock(item, currency) > playerLvl)
                    return false;
            }
            else if (_playRules.IsPurchaisingLocked(item, currency, playerLvl))
            {
                return false;
            }

            if (isTimeUnlockable)
            {
                // For time unlocks the offered price must be positive and cover the converted
                // price, so converted 30 with 25 offered fails and 40 offered passes. Otherwise
                // the offer must equal the listed price exactly.
                if (convertedTime > price || price <= 0)
                    return false;
            }
            else
            {
                if (PlayRules.GetPrice(item, currency) != price)
                    return false;
            }

            // && binds tighter than ||, so funds are checked with conversion when conversion is
            // allowed and without it when it is not.
            if (allowConversion && !_playRules.HasEnoughCurrencyWithConversion(currency, price, coeffsRef) ||
                !allowConversion && !_playRules.HasEnoughCurrency(currency, price))
                return false;

            return true;
        }

        public bool CanBuyItem(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItem, bool shouldCheckLevel)
        {
            // mainItem is not read; only the clan-item type and the optional store lock decide the
            // result.
            var clanItem = buyingItem as IClanItem;
            if (clanItem == null)
                return false;

            if (shouldCheckLevel && _storeRules.IsPurchaisingLocked(sItem))
                return false;

            return true;
        }

        public bool CanAddItem(string id, string mainItemId = "")
        {
            if (!_clanRules.IsInClan())
            {
                return false;
            }

            var item = _playRules.reference.Find<EntityRef>(id);
            var clanItem = item as IClanItem;
            if (clanItem == null)
            {
                return false;
            }

            // Craft parts are decided by CanBeAddedCraftingPart before the always-addable test.
            // mainItemId is not read.
            if (item is CraftPartRef)
            {
                return CanBeAddedCraftingPart(item as CraftPartRef);
            }

            if (item is IAlwaysAddableRef)
            {
                return true;
            }

            // Of the remaining clan items, only maps the inventory reports as addable pass.
            return item is ClanWarFieldRef && _clanState.clanInventory.CanBaseMapBeAdded((string)item.id);
        }

        public bool CanCraftItem(EntityRef itemRef)
        {
            if (!_clanRules.IsInClan())
                return false;

            var clanItem = itemRef as IClanItem;
            if (clanItem == null)
            {
                return false;
            }

            if (itemRef is IAlwaysAddableRef)
            {
                return true;
            }

            // Same rules as CanAddItem, except that craft parts get no special branch.
            return itemRef is ClanWarFieldRef && _clanState.clanInventory.CanBaseMapBeAdded((string)itemRef.id);
        }

        private bool CanBeAddedCraftingPart(CraftPartRef partRef)
        {
            if (partRef == null)
                return false;
            
            if (!_clanRules.IsInClan())
                return false;
   
            bool hasEnoughIngredients = true;
            // The result becomes true at once for an always-addable linked item. After the loop it
            // is true only if some linked item lacks ingredients for its recipe yet can itself be
            // added. An empty list gives false.
            foreach (var item in partRef.linkedStoreItems)
            {
                var exampleItem = item.item;
                if (exampleItem is IAlwaysAddableRef)
                {
                    return true;
                }
                
                // CanAddItem recurses into CanBeAddedCraftingPart when the linked item is itself a
                // craft part.
                if (!IsEnoughIngredientsForRecipe(item.craftRecipe) && CanAddItem((string)exampleItem.id))
                {
                    hasEnoughIngredients = false;
                }
            }

            return !hasEnoughIngredients;
        }
           
        public bool IsEnoughIngredientsForRecipe(CraftRecipeRef recipe)
        {
            if (!_clanRules.IsInClan())
                return false;
            
            // Every ingredient must be held in its full amount: needing 3 of a part while holding
            // 2 gives false. An empty ingredient list gives true.
            return recipe.ingredients.All(i => _clanState.clanInventory.GetCountableItemsCount(i.craftPartId) >= i.amount);
        }

        public void ConsumeIngredientByRecipe(CraftRecipeRef recipe)
        {
            if (!_clanRules.IsInClan())
                return;

            recipe.ingredients.ForEach(i =>
            {
                // Ingredients with a count of 0 are skipped. The others are consumed by the full
                // recipe amount whatever count is held, so check IsEnoughIngredientsForRecipe
                // first.
                if (_clanState.clanInventory.GetCountableItemsCount(i.craftPartId) > 0)
                {
                    _clanState.clanInventory.ConsumeCountableItem(i.craftPartId, i.amount);
                }
            });
        }

        public long GetCountOfIngredients(CraftRecipeRef recipe)
        {
            long ingrCount = 0;
            
            if (_clanRules.IsInClan())
            {
                recipe.ingredients.ForEach(i =>
                {
                    // Sums held counts without capping at the recipe amounts, so holding 5 of one
                    // part and 1 of another gives 6, and a repeated ingredient is counted twice.
                    ingrCount += _clanState.clanInventory.GetCountableItemsCount(i.craftPartId);
                });
            }

            return ingrCount;
        }

        public long GetCountableItemCount(string id)
        {
            return !_clanRules.IsInClan() ? 0 : _clanState.clanInventory.GetCountableItemsCount(id);
        }

        public bool IsItemAvailable(EntityRef item)
        {
            var entity = item as SegmentatedEntityRef;
            // Items that are not segmented carry no clan level limits and are always available.
            if (entity == null)
                return true;

            var storeItem = item as StoreItemRef;
            // A store item whose recipe StoreRules reports a positive ingredient amount for skips
            // the level limits.
            if (storeItem != null
                && storeItem.craftRecipe != null
                && _storeRules.GetAmountOfIngredients(storeItem.craftRecipe) > 0)
            {
                return true;
            }

            int higherBound = entity.ClanLevelHighLimit;
            int lowerBound = entity.ClanLevelLowLimit;

            int playerClanLevel = !_clanRules.IsInClan() ? 0 : _clanRules.GetClanLevel();
            // A bound of 0 means no limit on that side. With bounds 2..5, clan levels 1 and 6 both
            // give false. Outside a clan the level is 0, so any positive lower bound fails.
            bool lowerBoundSatisfied = lowerBound == 0 || (playerClanLevel >= lowerBound);
            bool higherBoundSatisfied = higherBound == 0 || (playerClanLevel <= higherBound);
            
            if (!higherBoundSatisfied)
            {
                return false;
            }
            return lowerBoundSatisfied;
        }
        
        protected ClanState _clanState
        {
            get
            {
                // Re-read on every access, so it follows clan changes; it is null when the player
                // is not in a clan.
                return _clanRules.IsInClan() ? _clanRules.GetClanState() : null;
            }
        } 
        
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                // Every instance of this singleton logs under the same fixed name.
                LoggerSingleton<Logger>.SetLoggerName("Clan.ClanInventoryRules");
            }
        }
    }
}
