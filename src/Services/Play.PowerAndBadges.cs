/*
 * Answers UI questions for the player: progress in the current VIP event measured by hard currency
 * spent, the power values shown for items, the lowest and highest drone levels, store item
 * listings with filters, badge decisions for store items and chapters, and whether a chapter is
 * locked. Each method reads game state from rules.gameState and static data from reference, or
 * reads the store caches _orderedStoreItems and _overridenBadgedStoreItems. The four IsWith*Badge
 * checks all end in CanHaveBadge, and IsWithBoxBadge calls CanHaveBadge again for each item inside
 * a mystery box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using DLC;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Services
{
	public partial class Play : Service, IUserLevelProvider, IClanInventoryListener, IPlayRulesCallbackReceiver
	{
		/// <summary>
		/// FindLast gives the last reward in list order whose hc_goal has been reached. With goals
		/// listed 100, 500, 1000 and 600 spent, that is the 500 goal. Returns null when no event is
		/// running or no goal has been reached.
		/// </summary>
		public VIPEventRewardRef GetPrevVIPGoal()
		{
			VIPEventRef curVipEvent = PlayRulesVIPEvent.GetCurrentVIPEvent(this.rules);
			if (curVipEvent == null)
			{
				return null;
			}
			
			long spent = GetCurrentVIPEventHCSpent();
			
			return curVipEvent.rewards.FindLast(delegate(VIPEventRewardRef g) {
							return g.hc_goal <= spent;
						});
		}
		/// <summary>
		/// Find gives the first reward in list order whose goal hasn't been reached yet. With goals
		/// 100, 500, 1000 and 600 spent, that is the 1000 goal. Returns null once every goal is
		/// met.
		/// </summary>
		public VIPEventRewardRef GetNextVIPGoal()
		{
			VIPEventRef curVipEvent = PlayRulesVIPEvent.GetCurrentVIPEvent(this.rules);
			if (curVipEvent == null)
			{
				return null;
			}
			
			long spent = GetCurrentVIPEventHCSpent();
			
			return curVipEvent.rewards.Find(delegate(VIPEventRewardRef g) {
							return g.hc_goal > spent;
						});
		}
		
		/// <summary>
		/// The amount still needed for the next goal, for example 1000 - 600 = 400. Returns 0 both
		/// when there is no event and when every goal is already reached.
		/// </summary>
		public long GetHCToVIPReward()
		{
			VIPEventRewardRef goal = GetNextVIPGoal();
			if (goal == null)
			{
				return 0;
			}
			
			long spent = GetCurrentVIPEventHCSpent();
			return goal.hc_goal - spent;
		}
		
		/// <summary>
		/// Reports the level of the goal being worked toward, so with 600 spent this is the level
		/// of the 1000 goal. Once every goal is reached it falls back to the last reached goal. It
		/// returns 0 only when the event has no matching reward at all.
		/// </summary>
		public int GetCurrentVIPLevel()
		{
			VIPEventRewardRef goal = GetNextVIPGoal();
			if (goal == null)
			{
				goal = GetPrevVIPGoal();
				return goal == null ? 0 : goal.level;
			} else 
				return goal.level;
		}
		
		/// <summary>
		/// When several rewards share a level, the one latest in list order wins. Returns null if
		/// no event is running or no reward has that level.
		/// </summary>
		public VIPEventRewardRef GetTopVIPRewardForLevel(int level)
		{
			VIPEventRef curVipEvent = PlayRulesVIPEvent.GetCurrentVIPEvent(this.rules);
			if (curVipEvent == null)
			{
				return null;
			}
			
			return curVipEvent.rewards.FindLast(delegate(VIPEventRewardRef r) {
							return r.level == level;
						});
		}

		/// <summary>
		/// An item with a main price of zero gets int.MaxValue, so a check of player level &gt;=
		/// result can never pass for it.
		/// </summary>
		public static int GetUnlockLevel(IStoreItemPriceInfoProvider itemRef)
		{
			if (itemRef.GetMainPrice() == 0)
			{
				return int.MaxValue;
			}

			return itemRef.GetLevelLock();
		}

		/// <summary>
		/// Uses the same zero-price rule as GetUnlockLevel, but with the clan level lock from the
		/// secondary price.
		/// </summary>
		public static int GetUnlockClanLevel(IStoreItemPriceInfoProvider itemRef)
		{
			if (itemRef.GetMainPrice() == 0)
			{
				return int.MaxValue;
			}
		
			return itemRef.GetSecondaryPriceClanLevelLock();
		}

		public string GetLastCompletedMissionId()
		{
			return this.rules.gameState.PlayerData.LastMissionCompleted;
		}
		
		/// <summary>
		/// An unset or empty id gives null without a reference lookup.
		/// </summary>
		public MissionRef GetLastCompletedMission()
		{
			string lastId = GetLastCompletedMissionId();
			if (!string.IsNullOrEmpty(lastId))
			{
				return this.reference.Get<MissionRef>(lastId);
			}
			return null;
		}
		
		/// <summary>
		/// An entity that doesn't implement ITierRef gives tier 0.
		/// </summary>
		public float GetTier(string id)
		{
			ITierRef tierRef = this.reference.Get<EntityRef>(id) as ITierRef;
			if (tierRef != null)
			{
				return tierRef.tier;
			}
			return 0;
		}

		/// <summary>
		/// The "as IPowerRef" cast gives null for entity types that don't implement it, and that
		/// null is passed on to InventoryUtils as it is.
		/// </summary>
		public long GetPower(EntityRef itemRef)
		{
			return InventoryUtils.GetPower(this.reference, itemRef.id, itemRef as IPowerRef, rules.gameState.Inventory);
		}

		public long GetPower(IUpgradableParameterInfoProvider infoProvider)
		{
			return InventoryUtils.GetPower(reference, infoProvider.Id, infoProvider.Ref, rules.gameState.Inventory);
		}

		/// <summary>
		/// Same pattern as GetPower, but with the IEvolvePowerRef cast.
		/// </summary>
		public long GetEvolvePower(EntityRef itemRef)
		{
			return InventoryUtils.GetEvolvePower(this.reference, itemRef.id, itemRef as IEvolvePowerRef, rules.gameState.Inventory);
		}

		public long GetEvolvePower(IUpgradableParameterInfoProvider infoProvider)
		{
			return InventoryUtils.GetEvolvePower(reference, infoProvider.Id, infoProvider.Ref, rules.gameState.Inventory);
		}
		
		public long GetPower(string id, IPowerRef iPowerRef)
		{
			return InventoryUtils.GetPower(this.reference, id, iPowerRef, rules.gameState.Inventory);
		}

		/// <summary>
		/// -1 is passed as the inventory index, meaning no specific slot.
		/// </summary>
		public long GetShownPower(EntityRef itemRef)
		{
			return GetShownPower(itemRef, -1);
		}

		/// <summary>
		/// The type checks run before the generic ownership check, so drones, drone weapons and
		/// robots never reach GetPower. An unowned drone falls through every branch to its catalog
		/// IPowerRef power. Other owned items use the computed inventory power; unowned ones use
		/// their catalog power, or 0 if they have none.
		/// </summary>
		public long GetShownPower(EntityRef itemRef, int inventoryIndex)
		{
			if (itemRef is SupportDroneRef && rules.gameState.Inventory.HasItem(itemRef.id))
			{
				// The level is read from the current support drone given by rules, not from
				// itemRef, at index 0.
				SupportDroneLevelRef droneLevelRef = rules.GetCurrentUpgradableLevel<SupportDroneLevelRef>(rules.GetCurrentSupportDroneRef(), 0);
				return droneLevelRef.power;
			} 
			else if (itemRef is SupportDroneWeaponRef)
			{
				SupportDroneWeaponLevelRef weaponLevelRef = null;
				if (rules.gameState.Inventory.HasItem(itemRef.id, inventoryIndex))
				{
					weaponLevelRef = rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(itemRef, inventoryIndex);
				}
				else
				{
					// An unowned drone weapon shows the level matching zero XP, which is its
					// starting level.
					weaponLevelRef = rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(itemRef, 0);
				}
				return weaponLevelRef.power;
			} 
			else if (itemRef is RobotRef)
			{
				// A robot shows its current evolve power whether or not it is in the inventory.
				RobotEvolveRef evolve = rules.GetRobotRules().GetCurEvolveRef(itemRef.id);
				return evolve.power;
			}
			else if (rules.gameState.Inventory.HasItem(itemRef.id))
			{
				return GetPower(itemRef);
			}

			IPowerRef powerRef = itemRef as IPowerRef;
			if (powerRef != null)
			{
				return powerRef.power;
			}
			return 0;
		}

		public long GetShownEvolvePower(EntityRef itemRef)
		{
			return GetShownEvolvePower(itemRef, -1);
		}

		/// <summary>
		/// Only owned items return evolve power. Unowned ones give 0, not a catalog value as
		/// GetShownPower does.
		/// </summary>
		public long GetShownEvolvePower(EntityRef itemRef, int inventoryIndex)
		{
			if (this.rules.gameState.Inventory.HasItem(itemRef.id))
			{
				return GetEvolvePower(itemRef);
			}
			
			return 0;
		}

		
		/// <summary>
		/// A drone weapon's maximum is the power of the level reached at long.MaxValue XP. Types
		/// not listed here, support drones included, give 0.
		/// </summary>
		public long GetMaxPower(EntityRef entity)
		{
			if (entity is PlayerWeaponRef)
			{
				return GetMaxWeaponPower(entity as PlayerWeaponRef);
			}
			else if (entity is RobotRef)
			{
				return (entity as RobotRef).maxPower;
			}
			else if (entity is SupportDroneWeaponRef)
			{
				return GetDroneWeaponLevelMax(entity as SupportDroneWeaponRef).power;
			}
			
			return 0;
		}

		public long GetMaxEvolvePower(EntityRef entity)
		{
			if (entity is PlayerWeaponRef)
			{
				return GetMaxWeaponEvolvePower(entity as PlayerWeaponRef);
			}
			
			return 0;
		}

		public long GetMaxWeaponPower(PlayerWeaponRef weapon)
		{
			return weapon.maxPower;
		}

		public long GetMaxWeaponEvolvePower(PlayerWeaponRef weapon)
		{
			return weapon.maxEvolvePower;
		}

  		/// <summary>
  		/// Asking for the level at long.MaxValue XP returns the top level, and asking at 0 XP
  		/// returns the first level. Both use the current support drone.
  		/// </summary>
  		public SupportDroneLevelRef GetDroneLevelMax()
		{
			return rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(rules.GetCurrentSupportDroneRef(), long.MaxValue);
		}

		public SupportDroneLevelRef GetDroneLevelMin()
		{
			return rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(rules.GetCurrentSupportDroneRef(), 0);
		}
		
		public SupportDroneWeaponLevelRef GetDroneWeaponLevelMax(SupportDroneWeaponRef weapon)
		{
			return rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(weapon, long.MaxValue);
		}

		public SupportDroneWeaponLevelRef GetDroneWeaponLevelMin(SupportDroneWeaponRef weapon)
		{
			return rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(weapon, 0);
		}

		/// <summary>
		/// Upgraded means the current level is above 1. A level lookup that returns null counts as
		/// not upgraded.
		/// </summary>
		public bool IsDroneUpgraded(EntityRef item)
		{
			if (item != null && rules.gameState.Inventory.HasSupportDrone(item.id))
			{
				SupportDroneLevelRef droneLevelRef = rules.GetCurrentUpgradableLevel<SupportDroneLevelRef>(item, -1);
				return droneLevelRef != null && droneLevelRef.level > 1;
			}
			return false;
		}

		/// <summary>
		/// Player weapons are checked first by upgrade count. For drone weapons, the id must be
		/// present and the slot inventoryIndex must be filled; the level then comes from that
		/// slot's XP and must be above 1 to count as upgraded.
		/// </summary>
		public bool IsWeaponUpgraded(string id, int inventoryIndex)
		{
			if (rules.gameState.Inventory.HasWeapon(id))
			{
				PlayerWeaponDescriptor weapon = Env.player.GetWeapon(id);
				return weapon.GetUpgradesCount() > 0;
			}
			
			if (rules.gameState.Inventory.HasSupportDroneWeaponsWithId(id)
				&& rules.gameState.Inventory.HasSupportDroneWeapon(inventoryIndex))
			{
				EntityRef weaponRef = reference.Get<EntityRef>(id);
				long xp = rules.gameState.Inventory.GetSupportDroneWeaponXp(inventoryIndex);
				SupportDroneWeaponLevelRef weaponLevelRef = rules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(weaponRef, xp);
				return weaponLevelRef != null && weaponLevelRef.level > 1;
			}

			return false;
		}

		/// <summary>
		/// An item with no category id gives null rather than a lookup.
		/// </summary>
		public CategoryRef GetItemCategory(StoreItemRef item)
		{
			string id = item.Get_category_id();
			if (string.IsNullOrEmpty(id))
			{
				return null;
			}

			return Env.play.reference.Get<CategoryRef>(id);
		}

		/// <summary>
		/// Walks the weapons in reference order. The first weapon of the given type that has a
		/// store item with a non-empty category id decides the result. Returns null if none
		/// qualifies. The Find call scans every store item once per matching weapon.
		/// </summary>
		public CategoryRef GetStoreCategoryForWeaponType(WeaponType type)
		{
			CategoryRef ret = null;
			List<StoreItemRef> storeItems = this.reference.GetAll<StoreItemRef>();
			List<PlayerWeaponRef> weapons = Env.play.reference.GetAll<PlayerWeaponRef>();

			foreach (PlayerWeaponRef playerWeaponRef in weapons) {
				if (playerWeaponRef.Get_type() == type)
				{
					StoreItemRef storeItem = storeItems.Find(i => i.item.id == playerWeaponRef.id);

					if (storeItem != null)
					{
						string storeCategoryId = storeItem.Get_category_id();

						if (!string.IsNullOrEmpty(storeCategoryId))
						{
							ret = reference.Get<CategoryRef>(storeCategoryId);
							break;
						}
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Uses the _orderedStoreItems cache when it is set, and otherwise falls back to the
		/// unordered reference list. The results are lazy Where sequences, so filter and
		/// IsHiddenInStore run each time the result is enumerated, not when this method is called.
		/// </summary>
		public IEnumerable<StoreItemRef> GetOrderedStoreItemsInStore(System.Func<StoreItemRef, bool> filter = null, bool notHiddenInStore = true)
		{
			if (_orderedStoreItems != null)
			{
				if (filter == null)
				{
					return notHiddenInStore
						? _orderedStoreItems.Where(i => !IsHiddenInStore(i))
						: _orderedStoreItems;
				}
				else
				{
					return notHiddenInStore 
						? _orderedStoreItems.Where(i => filter(i) && !IsHiddenInStore(i)) 
						: _orderedStoreItems.Where(i => filter(i));
				}
			}
			
			return GetStoreItemsInStore(filter);
		}

		/// <summary>
		/// A null filter means every store item passes, except hidden ones when notHiddenInStore is
		/// true.
		/// </summary>
		public IEnumerable<StoreItemRef> GetStoreItemsInStore(System.Func<StoreItemRef, bool> filter, bool notHiddenInStore = true)
		{
			List<StoreItemRef> storeItems = this.reference.GetAll<StoreItemRef>();

			if (filter == null)
			{
				return notHiddenInStore ? storeItems.Where(i => !IsHiddenInStore(i)) : storeItems;
			}

			return notHiddenInStore ? storeItems.Where(i => filter(i) && !IsHiddenInStore(i)) : storeItems.Where(i => filter(i));
		}

		public IEnumerable<StoreItemRef> GetStoreItemsInStoreCraftCategory()
		{
			return GetStoreItemsInStore(GetCraftCategoryFilter());
		}

		/// <summary>
		/// Matches only weapons that the store reports as craftable.
		/// </summary>
		public System.Func<StoreItemRef, bool> GetCraftCategoryFilter()
		{
			return delegate(StoreItemRef s) {
				return s.item is PlayerWeaponRef && Env.store.CanBeCrafted(s);
			};
		}

		/// <summary>
		/// Adds body skins to the craft filter, requires an exact category match, and leaves out
		/// items whose visibility is ONLY_IN_STORE.
		/// </summary>
		public System.Func<StoreItemRef, bool> GetCraftCategoryFilter(string categoryId)
		{
			return delegate(StoreItemRef s) {
				return (s.item is PlayerWeaponRef ||s.item is PlayerBodySkinRef) && Env.store.CanBeCrafted(s) && s.Get_category_id() == categoryId && s.visibilityType != StoreItemVisibilityType.ONLY_IN_STORE;
			};
		}

		public System.Func<StoreItemRef, bool> GetCustomCategoryFilter(string categoryId)
		{
			return delegate(StoreItemRef s) {
				return s.Get_category_id() == categoryId;
			};
		}

		private bool IsItemArmor(StoreItemRef sItem)
		{
			return sItem.item is ArmorRef;
		}
		
		/// <summary>
		/// The three tier upgrade types are hidden; every other parameter is shown.
		/// </summary>
		public bool IsUpgradeHidden(UpgradeRef upgrade)
		{
			switch (upgrade.parameter_id)
			{
			case UpgradeType.weapon_parameter_evolution_tier:
			case UpgradeType.base_parameter_tier:
			case UpgradeType.weapon_upgrade_whole_tier:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// An item counts as on sale only if it has a new price, can be bought, and the buying item
		/// can be added for the main item.
		/// </summary>
		public bool IsOnSale(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItemRef)
		{
			bool hasNewPrice = HasNewPrice(sItemRef);
			bool canBeBought = Env.store.CanBeBought (sItemRef, true) && Env.store.CanBeAdded(buyingItem.id, mainItem.id);
			
			return hasNewPrice && canBeBought;
		}

		/// <summary>
		/// A badge is allowed if the item is craftable or can be bought and added. For a mystery
		/// box, hasMysteryBoxBadge is set true when no contained item passes IsWithBoxBadge, and
		/// that true value blocks the badge, so a box with an empty item list gets none.
		/// </summary>
		public bool CanHaveBadge(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItemRef) 
		{
			bool canHaveBadge = rules.CanCraftItem(sItemRef.item) || (Env.store.CanBeBought (sItemRef, true) && Env.store.CanBeAdded (buyingItem.id, mainItem.id));
			bool hasMysteryBoxBadge = false;
			if (sItemRef is MysteryBoxRef)
			{
				hasMysteryBoxBadge = !((sItemRef as MysteryBoxRef).items).Any(i => IsWithBoxBadge(this.reference.Get<StoreItemRef>(i.storeItemId)));
			} 
			return canHaveBadge && !hasMysteryBoxBadge;
		}

		/// <summary>
		/// Each IsWith*Badge check needs its own non-empty localized badge text as well as
		/// CanHaveBadge.
		/// </summary>
		public bool IsWithItemBadge(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItemRef)
		{
			return !string.IsNullOrEmpty(sItemRef.Get_lid_badge_text()) && CanHaveBadge(buyingItem, mainItem, sItemRef);
		}

		public bool IsWithCategoryBadge(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItemRef)
		{
			return !string.IsNullOrEmpty(sItemRef.Get_lid_category_badge_text()) && CanHaveBadge(buyingItem, mainItem, sItemRef);
		}

		public bool IsWithStoreBadge(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItemRef)
		{
			return !string.IsNullOrEmpty(sItemRef.Get_lid_store_badge_text()) && CanHaveBadge(buyingItem, mainItem, sItemRef);
		}
		
		public bool IsWithCraftBadge(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItemRef)
		{
			return !string.IsNullOrEmpty(sItemRef.Get_lid_craft_badge_text()) && CanHaveBadge(buyingItem, mainItem, sItemRef);
		}

		/// <summary>
		/// Passes the item as both the buying and the main item, because a box entry has no
		/// separate parent.
		/// </summary>
		public bool IsWithBoxBadge(StoreItemRef sItemRef)
		{
			return !string.IsNullOrEmpty(sItemRef.Get_lid_box_badge_text()) && CanHaveBadge(sItemRef.item, sItemRef.item, sItemRef);
		}

		public StoreItemRef GetStoreItemWithCategoryBadgeInCategory(CategoryRef category)
		{
			return GetStoreItemWithBadgeInCategory(category.id, delegate(StoreItemRef si) {
				return this.IsWithCategoryBadge(si.item, si.item, si);
			});
		}

		/// <summary>
		/// Uses the store-badge check, so an item is picked
		/// here only when it carries store badge text.
		/// </summary>
		public StoreItemRef GetStoreItemWithStoreBadgeInCategory(CategoryRef category)
		{
			return GetStoreItemWithBadgeInCategory(category.id, delegate(StoreItemRef si) {
				return this.IsWithStoreBadge(si.item, si.item, si);
			});
		}

		/// <summary>
		/// Returns the first entry of _overridenBadgedStoreItems, in list order, that is in the
		/// category, passes the check and isn't hidden. Returns null if there is none.
		/// </summary>
		private StoreItemRef GetStoreItemWithBadgeInCategory(string categoryId, Func<StoreItemRef, bool> badgeCheckFunction)
		{
			for (int i = 0; i < _overridenBadgedStoreItems.Count; i++)
			{
				StoreItemRef si = _overridenBadgedStoreItems[i];

				if (si.category_id == categoryId && badgeCheckFunction(si) && !IsHiddenInStore(si))
				{
					return si;
				}
			}

			return null;
		}

		/// <summary>
		/// Picks the visible body_skin item with the lowest sale order. No badge text is checked
		/// here.
		/// </summary>
		public StoreItemRef GetSkinStoreItemWithBadgeInStore()
		{
			Func<StoreItemRef, bool> filter = Env.play.GetCustomCategoryFilter("body_skin");
			IEnumerable<StoreItemRef> storeInItems = GetStoreItemsInStore(filter);

			return storeInItems.OrderBy(i => i.Get_sale_order()).FirstOrDefault();
		}

		/// <summary>
		/// Takes the first store-badged item from each in-store category, then keeps the one with
		/// the lowest sale order. OrderBy is stable, so ties keep category order.
		/// </summary>
		public StoreItemRef GetStoreItemWithBadgeInStore()
		{
			IEnumerable<StoreItemRef> itemsWithBadge = this.reference.GetAll<CategoryRef>().Where(c => c.in_store).Select(
				c => GetStoreItemWithStoreBadgeInCategory(c)).Where(c => c != null);

			return itemsWithBadge.OrderBy(i => i.Get_sale_order()).FirstOrDefault();
		}

		/// <summary>
		/// Same scan as GetStoreItemWithBadgeInCategory, but limited to weapons and using the craft
		/// badge text, with no category condition.
		/// </summary>
		public StoreItemRef GetStoreItemWithBadgeInCraft()
		{
			for (int i = 0; i< _overridenBadgedStoreItems.Count ; i++)
			{
				var si = _overridenBadgedStoreItems[i];
				if (si.item is PlayerWeaponRef && IsWithCraftBadge(si.item, si.item, si) && !IsHiddenInStore (si))
				{
					return si;
				}
			}

			return null;
		}

		/// <summary>
		/// A hidden chapter never gets a badge. Otherwise it needs badge text, and either its
		/// bundle isn't UpToDate or Unloaded, or it has a promo.
		/// </summary>
		public bool IsWithBadge(ChapterRef chapter)
		{
			if (chapter.hidden)
			{
				return false;
			}

			bool haveBadgeText = !string.IsNullOrEmpty(chapter.Get_lid_badge_text());
			AssetBundlePack.Status chapterStatus = chapter.GetStatus();
			bool isChapterDownloaded = chapterStatus == AssetBundlePack.Status.UpToDate || chapterStatus == AssetBundlePack.Status.Unloaded; 
			bool chapterHaveEvent = chapter.Get_promo();

			return haveBadgeText && (!isChapterDownloaded || chapterHaveEvent);
		}

		/// <summary>
		/// A null chapter counts as locked.
		/// </summary>
		public bool IsChapterLocked(ChapterRef chapter)
		{
			if (chapter == null)
			{
				return true;
			}

			// An elite chapter stays locked while the elite tutorial exists, isn't completed and
			// its state is before RequiredMissionsCompleted.
			if(chapter.elite && Env.eliteModeTutorial != null && 
				!IsEliteModeTutorialCompleted () && Env.play.rules.gameState.EliteModeTutorialState < EliteModeTutorialState.RequiredMissionsCompleted)
			{
				return true;
			}

			// Every listed mission must be completed. A null or empty list leaves the chapter
			// unlocked.
			if (chapter.unlock_after_mission != null)
			{
				for (int k = 0; k < chapter.unlock_after_mission.Count; k++)
				{
					if (!Env.play.rules.IsMissionCompleted(chapter.unlock_after_mission[k]))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first badged chapter in reference order, or null if there is none.
		/// </summary>
		public ChapterRef GetChapterWithBadge()
		{
			return this.reference.GetAll<ChapterRef>().FirstOrDefault(c => IsWithBadge(c));
		}
	

		/// <summary>
		/// PlayerPrefs.GetInt returns 0 for a missing key, so an item that was never stored reads
		/// as unmarked.
		/// </summary>
		public bool IsItemMarked(StoreItemRef item)
		{
			return PlayerPrefs.GetInt(STORE_ITEM_MARK_PREFIX + item.id) > 0;
		}
	}
}
