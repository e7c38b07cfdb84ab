/*
 * Decides which store items a drop group yields, and manages the player's support drone and its
 * weapons: equipping, levels derived from XP, and fusing items into them for XP at a computed
 * price. It also picks the next mission in a repeatable set and works out whether an upgrade is
 * owned or locked. Levels are never stored; they are found each time by scanning the level refs
 * for the item's current XP, and the equip, power and price checks all depend on that lookup. A
 * fuse is normally checked with CanFuseItems and then applied by FuseToItem, which computes the
 * capped XP before it consumes the fused items. State is shared through gameState.Inventory, the
 * reference tables and _callbackReceiver notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Math = System.Math;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public partial class PlayRules : IItemVendor
	{
		#region Drop

		/// <summary>
		/// Returns an empty list when drops are unavailable; otherwise it yields at most one item
		/// per subgroup, so one drop group can produce several items.
		/// </summary>
		public List<StoreItemRef> GenerateDrop(string dropGroup)
		{
			List<StoreItemRef> resultItems = new List<StoreItemRef>();
			if (!IsDropAvailable())
				return resultItems;

			// Refs are keyed by subgroup and each subgroup is rolled on its own. Refs that are
			// disabled, belong to another group, or whose store item can no longer be added are
			// left out. A ref with no store item still takes part in the roll.
			Dictionary<string, List<DropRef>> drops = new Dictionary<string, List<DropRef>>();
			foreach (DropRef d in reference.GetAll<DropRef>())
				if (d.Get_enabled() && d.Get_dropGroup() == dropGroup && (d.storeItem == null || _storeRules.CanBeAdded(d.storeItem.item.id, String.Empty)))
				{
					List<DropRef> dropGroupRefs;
					if (!drops.TryGetValue(d.Get_dropSubGroup(), out dropGroupRefs))
					{
						dropGroupRefs = new List<DropRef>();
						drops[d.Get_dropSubGroup()] = dropGroupRefs;
					}
					dropGroupRefs.Add(d);
				}

			foreach (List<DropRef> cluster in drops.Values)
			{
				// Descending priority fixes the order in which weights are walked below, so
				// higher-priority refs occupy the low end of the roll range.
				cluster.Sort(delegate(DropRef first, DropRef second)
				{
					return second.Get_priority().CompareTo(first.Get_priority());
				});

				float totalWeight = 0;
				foreach (DropRef d in cluster)
					totalWeight += d.Get_weight();

				float value = 0;

				// A non-negative endless reward index replaces the random roll with a fixed point:
				// the index as a fraction of EndlessModeRewardIndexDivider, scaled to the total
				// weight. An index equal to half the divider lands at half the total weight.
				int endlessRewardIndex = gameState.endlessModeCurrentRewardIndex;
				if (endlessRewardIndex >= 0)
				{
					value = (endlessRewardIndex / (float)EndlessModeRewardIndexDivider) * totalWeight;
				}
				else
				{
					value = UnityEngine.Random.Range(0, totalWeight);
				}

				// Each ref's weight is subtracted in turn, and the first ref that brings the value
				// to zero or below is chosen. Example: weights 3, 5, 2 and value 6 give 6-3=3,
				// then 3-5=-2, so the second ref wins. A value of 0 picks the first ref. A value
				// above the total picks nothing, and a chosen ref with no store item adds nothing.
				foreach (DropRef d in cluster)
				{
					value -= d.Get_weight();
					if (value <= 0)
					{
						if(d.storeItem != null)
							resultItems.Add(d.storeItem);
						break;
					}
				}
			}

			return resultItems;
		}


		#endregion


		#region Drone

		/// <summary>
		/// Returns null when the inventory holds no drone. The drone data is read before that check
		/// but is used only after it.
		/// </summary>
		public SupportDroneRef GetCurrentSupportDroneRef()
		{
			SupportDroneData64 droneData = gameState.Inventory.GetSupportDrone();
			if(!gameState.Inventory.HasAnySupportDrone())
				return null;
			return reference.Find<SupportDroneRef>(droneData.Id);
		}

		/// <summary>
		/// Keeps the inventory's weapon order and filters it by the inventory indexes marked as
		/// equipped.
		/// </summary>
		public List<SupportDroneWeaponData64> GetEquippedSupportDroneWeaponsData()
		{
			List<int> equippedIndexes = gameState.Inventory.GetEquippedSupportDroneWeaponsIndexes();
			List<SupportDroneWeaponData64> result = new List<SupportDroneWeaponData64>();

			foreach (SupportDroneWeaponData64 weapon in gameState.Inventory.GetSupportDroneWeapons())
				if(equippedIndexes.Contains(weapon.Inventory_index))
					result.Add(weapon);
			return result;
		}

		/// <summary>
		/// The weapon type's slot ref gives the slot number it needs. The slot is open only when
		/// that number is within the weapon_slots of the drone's current level. Example: a level
		/// with 2 slots refuses a type needing slot 3. With no drone there are 0 slots, and a type
		/// with no slot ref is refused.
		/// </summary>
		public bool IsDroneWeaponSlotAvailable(DroneWeaponType weaponType)
		{
			SupportDroneRef droneRef = GetCurrentSupportDroneRef();
			SupportDroneLevelRef level = GetCurrentUpgradableLevel<SupportDroneLevelRef>(droneRef, 0);
			int droneSlots = level == null ? 0 : level.weapon_slots;

			SupportDroneWeaponSlotRef slotData = reference.GetAll<SupportDroneWeaponSlotRef>().Find((SupportDroneWeaponSlotRef s) => s.weapon_type == weaponType);

			return slotData != null && slotData.slot_number <= droneSlots;
		}

		/// <summary>
		/// Every condition must hold: the inventory allows the equip, the weapon id is non-empty,
		/// the type's slot is open, and the drone's current level power is at least the power of
		/// the weapon's own level at this inventory index.
		/// </summary>
		public bool CanSupportDroneWeaponBeEquipped(int inventoryIndex)
		{
			if (gameState.Inventory.CanSupportDroneWeaponBeEquipped(inventoryIndex))
			{
				string itemId = gameState.Inventory.GetSupportDroneWeaponId(inventoryIndex);
				if (!string.IsNullOrEmpty(itemId))
				{
					SupportDroneWeaponRef equipWeaponRef = reference.Find<SupportDroneWeaponRef>(itemId);
					if (IsDroneWeaponSlotAvailable(equipWeaponRef.weapon_type))
					{
						SupportDroneRef curDroneRef = GetCurrentSupportDroneRef();
						SupportDroneWeaponLevelRef curWeaponLevel = GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(equipWeaponRef, inventoryIndex);
						return GetCurrentUpgradableLevel<SupportDroneLevelRef>(curDroneRef, 0).power >= curWeaponLevel.power;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Only one weapon per type stays equipped. Any weapon already holding that type is
		/// unequipped before the new one is equipped, and listeners are told only after the swap.
		/// </summary>
		public void EquipSupportDroneWeapon(int inventoryIndex)
		{
			if (CanSupportDroneWeaponBeEquipped(inventoryIndex))
			{
				string itemId = gameState.Inventory.GetSupportDroneWeaponId(inventoryIndex);
				if (string.IsNullOrEmpty(itemId))
					return;
				SupportDroneWeaponRef equipWeaponRef = reference.Find<SupportDroneWeaponRef>(itemId);
				DroneWeaponType weaponType = equipWeaponRef.weapon_type;
				SupportDroneWeaponData64 equippedWeaponData = GetEquippedSupportDroneWeaponDataByType(weaponType);
				if (equippedWeaponData != null)
				{
					gameState.Inventory.UnequipSupportDroneWeapon(equippedWeaponData.Inventory_index);
				}
				
				gameState.Inventory.EquipSupportDroneWeapon(inventoryIndex);
				_callbackReceiver.OnEquipItem(itemId);
			}
		}

		/// <summary>
		/// Returns the first equipped weapon whose ref has the given type, or null when none does.
		/// </summary>
		public SupportDroneWeaponData64 GetEquippedSupportDroneWeaponDataByType(DroneWeaponType weaponType)
		{
			foreach (SupportDroneWeaponData64 weaponData in GetEquippedSupportDroneWeaponsData())
			{
				SupportDroneWeaponRef weaponRef = reference.Get<SupportDroneWeaponRef>(weaponData.Id);
				if (weaponRef.weapon_type == weaponType)
					return weaponData;
			}
			return null;
		}

		/// <summary>
		/// Makes the same scan as GetEquippedSupportDroneWeaponDataByType but returns the weapon's
		/// ref instead of its inventory data.
		/// </summary>
		public SupportDroneWeaponRef GetEquippedSupportDroneWeaponByType(DroneWeaponType weaponType)
		{
			foreach (SupportDroneWeaponData64 weaponData in GetEquippedSupportDroneWeaponsData())
			{
				SupportDroneWeaponRef weaponRef = reference.Get<SupportDroneWeaponRef>(weaponData.Id);
				if (weaponRef.weapon_type == weaponType)
					return weaponRef;
			}
			return null;
		}

		/// <summary>
		/// Setting the drone replaces whatever drone was held. Listeners hear of the new drone and
		/// of a power change, because the drone's level power limits which weapons can be equipped
		/// or fused.
		/// </summary>
		public void AddBoughtSupportDrone(StoreItemRef storeItem, bool withAnalytic)
		{
			string itemId = storeItem.item.id;

			gameState.Inventory.SetSupportDrone(itemId);
			_callbackReceiver.OnSetSupportDrone(itemId);
			_callbackReceiver.OnDronePowerChanged();			
		}

		/// <summary>
		/// Analytics are sent once per store item, not once per weapon unit added.
		/// </summary>
		public void AddBoughtSupportDroneWeapon(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource, string sourceOverride)
		{
			string itemId = storeItem.item.id;

			// A store item of several drone weapons (a reward's, shown as one plate) gives each.
			for (long i = 0; i < storeItem.Get_amount(); i++)
			{
				gameState.Inventory.AddSupportDroneWeapon(itemId);
				_callbackReceiver.OnAddSupportDroneWeapon(itemId);
			}
			
			if(withAnalytic)			
				Env.gameAnalytics.ECO__ITEM_DRONE_WEAPON_SOURCE(storeItem, eventSource, sourceOverride);
		}

		/// <summary>
		/// Returns 0 when the item is not held at that index. Weapons keep XP per inventory index,
		/// while the drone has a single XP value. Other item kinds always give 0.
		/// </summary>
		public long GetUpgradableLevelItemXP(EntityRef item, int inventoryIndex)
		{
			if (!gameState.Inventory.HasItem(item.id,inventoryIndex))
			{
				return 0;
			}

			if (item is SupportDroneWeaponRef)
				return gameState.Inventory.GetSupportDroneWeaponXp(inventoryIndex);
			if (item is SupportDroneRef)
				return gameState.Inventory.GetSupportDroneXp();
			
			return 0;
		}

		/// <summary>
		/// The drone always counts as one item; a weapon's count is the size of its stack at the
		/// index.
		/// </summary>
		public long GetUpgradableLevelItemCount(EntityRef item, int inventoryIndex)
		{
			if (!gameState.Inventory.HasItem(item.id, inventoryIndex))
			{
				return 0;
			}

			if (item is SupportDroneWeaponRef)
				return gameState.Inventory.GetSupportDroneWeaponCount(inventoryIndex);
			if (item is SupportDroneRef)
				return 1;

			return 0;
		}

		public T GetCurrentUpgradableLevel<T>(EntityRef item, int inventoryIndex) where T : EntityRef, IUpgradableLevelRef
		{
			// No item (a player with no drone yet) has no level.
			if (item == null)
				return null;
			return GetUpgradableLevelForXP<T>(item, GetUpgradableLevelItemXP(item, inventoryIndex));
		}

		/// <summary>
		/// Picks the non-hidden level of this item with the highest xp_req that does not exceed xp,
		/// or null when none qualifies. Example: xp_req values 0, 100 and 250 with xp 180 give the
		/// 100 level. Passing long.MaxValue gives the top level.
		/// </summary>
		public T GetUpgradableLevelForXP<T>(EntityRef item, long xp) where T : EntityRef, IUpgradableLevelRef
		{
			T res = null;
			foreach (T level in reference.GetAll<T>())
			{
				if (level.item_id != item.id)
					continue;
				
				if (level.Get_hidden())
					continue;

				if (level.xp_req <= xp && (res == null || level.xp_req > res.xp_req))
					res = level;
			}
			return res;
		}

		/// <summary>
		/// Picks the level of the same item with the smallest xp_req strictly above the current
		/// one, and null at the top. Unlike GetUpgradableLevelForXP, this scan does not skip hidden
		/// levels.
		/// </summary>
		public T GetUpgradableLevelNext<T>(T currentLevel) where T : EntityRef, IUpgradableLevelRef
		{
			T res = null;
			foreach (T level in reference.GetAll<T>())
			{
				if (level.item_id != currentLevel.item_id)
					continue;

				if (level.xp_req <= currentLevel.xp_req)
					continue;
				
				if (res == null || level.xp_req < res.xp_req)
					res = level;
			}
			return res;
		}

		/// <summary>
		/// The item's XP ceiling is the xp_req of its top non-hidden level, and fuse results are
		/// capped to it. Items that are neither a drone nor a drone weapon give 0.
		/// </summary>
		public long GetUpgradableLevelItemMaxXp(EntityRef item)
		{

			if (item is SupportDroneWeaponRef)
			{
				var maxLevel = GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(item, long.MaxValue);
				return maxLevel.xp_req;
			}

			if (item is SupportDroneRef)
			{
				var maxLevel = GetUpgradableLevelForXP<SupportDroneLevelRef>(item, long.MaxValue);
				return maxLevel.xp_req;
			}


			return 0;
		}


		#endregion

		/// <summary>
		/// A craft part carries its own fuse values. A drone weapon used as fuel gives the values
		/// of its current level at that inventory index, so a higher-level weapon gives what that
		/// level defines.
		/// </summary>
		public IFusedItemRef GetFusedItem(EntityRef item, int inventoryIndex)
		{
			if (item is CraftPartRef)
				return (item as CraftPartRef);
			
			if (item is SupportDroneWeaponRef)
				return GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(item, inventoryIndex);

			return null;
		}

		/// <summary>
		/// The fuel item's value depends on what it is fused into: fusion_value_for_drone for the
		/// drone, fusion_value_for_drone_weapon for a weapon. Anything else gives 0.
		/// </summary>
		public long GetItemFuseXp(EntityRef item, EntityRef fusedItem, int fusedItemInventoryIndex)
		{
			IFusedItemRef itemRef = GetFusedItem(fusedItem, fusedItemInventoryIndex);
			if (itemRef != null)
			{

				if (item is SupportDroneRef)
					return itemRef.fusion_value_for_drone;

				if (item is SupportDroneWeaponRef)
					return itemRef.fusion_value_for_drone_weapon;

			}

			return 0L;
		}

		/// <summary>
		/// A craft part offers its whole stock. A weapon stack keeps one copy back when it is
		/// equipped, or one when it is the target of the fuse itself, but not two. Example: a stack
		/// of 3 that is both equipped and the target offers 2. The result is never below 0.
		/// </summary>
		public long GetItemFuseCountMax(int itemInventoryIndex, EntityRef fuseItem, int fuseItemInventoryIndex)
		{
			if (fuseItem is CraftPartRef)
				return gameState.Inventory.GetCountableItemCount(fuseItem.id);

			if (fuseItem is SupportDroneWeaponRef)
			{
				long fuseCountMax = gameState.Inventory.GetSupportDroneWeaponCount(fuseItemInventoryIndex);
				long droneEquipedReservation = gameState.Inventory.IsSupportDroneWeaponEquipped(fuseItemInventoryIndex) ? 1 : 0;
				long weaponCanFuseToItself = (droneEquipedReservation == 0 && fuseItemInventoryIndex == itemInventoryIndex) ? 1 : 0;
				return Math.Max(0, fuseCountMax - droneEquipedReservation - weaponCanFuseToItself);
			}
			return 0;
		}

		/// <summary>
		/// Removes the fuel: craft parts by id and count, weapons from the stack at the given
		/// index. Other kinds are left as they are.
		/// </summary>
		public void FuseItem(FuseItemData fuseItem)
		{
			EntityRef itemRef = reference.Get<EntityRef>(fuseItem.id);

			if (itemRef is CraftPartRef)
				gameState.Inventory.ConsumeItem(itemRef.id, fuseItem.count);
			else if (itemRef is SupportDroneWeaponRef)
				gameState.Inventory.RemoveSupportDroneWeapon(fuseItem.inventoryIndex, fuseItem.count);
		}

		/// <summary>
		/// Gives the limit on how many fuse entries an item accepts; items that are neither a drone
		/// nor a drone weapon get 0.
		/// </summary>
		public int GetMaxCountOfItemTypesForFuse(EntityRef item)
		{
			int result = 0;

			if (item is SupportDroneRef)
				result = Consts.FUSE_ITEMS_FOR_DRONE_COUNT_MAX;
			if (item is SupportDroneWeaponRef)
				result = Consts.FUSE_ITEMS_FOR_WEAPON_COUNT_MAX;

	
			return result;
		}

		/// <summary>
		/// When the item is below its XP ceiling and nothing is selected yet, this returns false.
		/// Otherwise it returns true only if the current selection already reaches the ceiling and
		/// the next item would go past it, so the item that first crosses the ceiling is still
		/// allowed. Example: ceiling 1000, item 900, selection 100 and next 50 give 1000 and then
		/// 1050, so true. With a selection of 50 the answer is false.
		/// </summary>
		public bool WillNextItemOverpowerFuseItem(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, FuseItemData nextItem)
		{
			long itemXp = GetUpgradableLevelItemXP(item, inventoryIndex);
			long itemLevelMaxXp = GetUpgradableLevelItemMaxXp(item);

			if (itemXp < itemLevelMaxXp && fuseItems.Count == 0)
			{
				return false;
			}

			long restXp = GetItemsFuseXp(item, fuseItems);
			EntityRef nextItemRef = reference.Get<EntityRef>(nextItem.id);
			long nextItemXp = GetItemFuseXp(item, nextItemRef, nextItem.inventoryIndex);
			return itemXp + restXp >= itemLevelMaxXp && itemXp + restXp + nextItemXp > itemLevelMaxXp;
		}

		/// <summary>
		/// A held drone can always take fuel. A drone weapon is checked against the drone's power,
		/// and any other kind is refused.
		/// </summary>
		public bool CanFuseItemsByRestriction(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems)
		{
			if (!gameState.Inventory.HasItem(item.id, inventoryIndex))
				return false;

			if (item is SupportDroneRef)
				return true;

			if (item is SupportDroneWeaponRef)
			{
				long itemXp = gameState.Inventory.GetSupportDroneWeaponXp(inventoryIndex);
				long sum = GetItemsFuseXp(item, fuseItems);
				// The power check uses the level the weapon would reach after fusing, so a fuse
				// that would outgrow the drone's power is refused, as is any fuse for a player with no drone.
				SupportDroneWeaponLevelRef maxWeaponLevel = GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(item, itemXp + sum);

				SupportDroneRef droneRef = GetCurrentSupportDroneRef();
				SupportDroneLevelRef droneLevel = GetCurrentUpgradableLevel<SupportDroneLevelRef>(droneRef, 0);

				return droneLevel != null && droneLevel.power >= maxWeaponLevel.power;
			}

			return false;
		}

		/// <summary>
		/// The checks run in order: the target is held, at least one entry is given, every entry
		/// has a nonzero count within its available maximum, the power restriction passes, and the
		/// player can afford the price in the chosen currency.
		/// </summary>
		public bool CanFuseItems(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, string currency)
		{
			if (!gameState.Inventory.HasItem(item.id, inventoryIndex))
				return false;
			if (fuseItems.Count == 0)
				return false;
			foreach (FuseItemData data in fuseItems)
			{
				if (data.count == 0)
					return false;
				if (data.count > GetItemFuseCountMax(inventoryIndex, reference.Get<EntityRef>(data.id), data.inventoryIndex))
					return false;
			}
			if (!CanFuseItemsByRestriction(item, inventoryIndex, fuseItems))
				return false;

			long price = GetItemsFusePriceForLevelUp(item, inventoryIndex, fuseItems, currency);			
			return HasEnoughCurrency(currency, price);
		}

		/// <summary>
		/// Each entry adds its per-unit fuse XP for this target multiplied by its count.
		/// </summary>
		public long GetItemsFuseXp(EntityRef itemForFuse, List<FuseItemData> fuseItems)
		{
			long sum = 0;
			foreach (FuseItemData fuseData in fuseItems)
			{
				EntityRef fusedItemRef = reference.Get<EntityRef>(fuseData.id);
				sum += GetItemFuseXp(itemForFuse, fusedItemRef, fuseData.inventoryIndex) * fuseData.count;
			}
			return sum;
		}

		/// <summary>
		/// Price = ceil(coeffA × level × tierForFormula × number of entries + fuseXp × coeffB).
		/// Entries are counted, not units. Example: coeffA 2, level 3, tier 1 and 2 entries give
		/// 12; fuseXp 100 with coeffB 0.5 adds 50, so the price is 62. Other currencies are
		/// converted from the drone fuse currency.
		/// </summary>
		public long GetItemsFusePriceForLevelUp(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, string currency)
		{
			long itemXp = GetUpgradableLevelItemXP(item, inventoryIndex);
			long fuseXp = GetItemsFuseXp(item, fuseItems);

			int level = 1;
			float tierForFormula = 1; // fp
			float tierForConversion = 1; //sc

			// A drone takes both tiers from its current level ref. A weapon takes its tiers from
			// the weapon ref and only its level number from the level ref. Other items keep level
			// 1 and tier 1.
			if (item is SupportDroneRef)
			{
				SupportDroneLevelRef lvlRef = GetUpgradableLevelForXP<SupportDroneLevelRef>(item, itemXp);
				tierForFormula = lvlRef.tier_for_formula;
				tierForConversion = lvlRef.tier_for_fuse_conversion_formula;
				level = lvlRef.level;
			}
			else if (item is SupportDroneWeaponRef)
			{
				SupportDroneWeaponLevelRef lvlRef = GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(item, itemXp);
				tierForFormula = (item as SupportDroneWeaponRef).tier_for_formula;
				tierForConversion = (item as SupportDroneWeaponRef).tier_for_fuse_conversion_formula;
				level = lvlRef.level;
			}

			TierCoefficientsRef tierCoeffsFormula = GetCoeffsByTier(tierForFormula);
			TierCoefficientsRef tierCoeffsConversion = GetCoeffsByTier(tierForConversion);

			float coeffA = tierCoeffsFormula.Get_coeffA();
			float coeffB = tierCoeffsFormula.Get_coeffB();

			float mainItemTerm = coeffA * level * tierForFormula * fuseItems.Count;
			float fuseItemTerm = fuseXp * coeffB;
			long resInLowest = (long)Math.Ceiling(mainItemTerm + fuseItemTerm);

			string currencyForFusion = GetCurrencyRules().GetDroneFuseCurrency();
			if (currency != currencyForFusion)
				return GetConvertedValue(currencyForFusion, tierCoeffsConversion, currency, resInLowest);

			return resInLowest;
		}

		/// <summary>
		/// Returns the last entry of the sorted coefficient list whose tier_for_formula is at or
		/// below the given tier. Enumerable.Last throws when no entry qualifies.
		/// </summary>
		public TierCoefficientsRef GetCoeffsByTier(float tier_for_formula = 1f)
		{
			List<TierCoefficientsRef> compatibleCoeffs = TierCoefficientsRef.GetAllSorted().FindAll(f => f.tier_for_formula <= tier_for_formula);
			return compatibleCoeffs.Last();
		}

		/// <summary>
		/// The new XP is worked out before any fuel is removed, because the fuel's XP is read from
		/// inventory state that FuseItem changes. The result is capped at the item's XP ceiling. No
		/// currency is taken here. The method returns SetSupportDroneWeaponXp's result for a weapon
		/// and -1 otherwise.
		/// </summary>
		public int FuseToItem(string itemId, int inventoryIndex, List<FuseItemData> fuseItems)
		{
			EntityRef item = reference.Get<EntityRef>(itemId);
			long oldXp = GetUpgradableLevelItemXP(item, inventoryIndex);
			long restXp = GetItemsFuseXp(item, fuseItems);
			long newXp = Math.Min(oldXp + restXp, GetUpgradableLevelItemMaxXp(item));

			foreach (var data in fuseItems)
				FuseItem(data);

			if (item is SupportDroneRef)
			{
				gameState.Inventory.SetSupportDroneXp(newXp);
				_callbackReceiver.OnDronePowerChanged();
			}
			else if (item is SupportDroneWeaponRef)
			{
				return gameState.Inventory.SetSupportDroneWeaponXp(inventoryIndex, newXp);
			}

			return -1;
		}

		#region Missions

		/// <summary>
		/// Moves each completed mission's completion time in the set back by the set's largest
		/// reset_timer, taken in seconds, so every mission's reset time counts as already passed.
		/// Missions never completed are left untouched.
		/// </summary>
		public void UnlockRepeatableMissionsSet(string id)
		{
			MissionsSetRef setRef = reference.Get<MissionsSetRef>(id);

			TimeSpan minTimespan = new TimeSpan(0, 0, setRef.missions.Select<MissionRef, int>(m => m.reset_timer).Max());

			foreach (MissionRef missionRef in setRef.missions)
			{
				DateTime prevTime;
				if (gameState.PlayerData.CompletedRepeatableMissions.TryGetValue(missionRef.id, out prevTime))
				{
					gameState.PlayerData.CompletedRepeatableMissions[missionRef.id] = prevTime - minTimespan;
				}
			}
			
		}		   

		public bool IsNextMissionInSet(string id)
		{
			return IsNextMissionInSet(id, false);
		}

		/// <summary>
		/// The next mission is the first one in set order that was never completed; if all were
		/// completed, it is the one completed longest ago, and on equal times the earlier one in
		/// the set wins. With ignoreLastCompleted, the last completed mission counts as not
		/// completed. A mission outside any set gives false.
		/// </summary>
		public bool IsNextMissionInSet(string id, bool ignoreLastCompleted)
		{
			MissionRef missionRef = reference.Get<MissionRef>(id);
			if(missionRef.missions_set_ref == null)
				return false;

			if (ignoreLastCompleted && id == gameState.PlayerData.LastMissionCompleted)
				return true;
			
			MissionRef currentMissionRef = null;
			// Starting at DateTime.MaxValue makes the first completed mission the first candidate.
			DateTime oldestCompleteTime = DateTime.MaxValue; // oldest = previous
			for (int i = 0; i < missionRef.missions_set_ref.missions.Count; ++i)
			{
				MissionRef ref1 = missionRef.missions_set_ref.missions[i];
				
				DateTime completeTime;
				if ((ignoreLastCompleted && ref1.id == gameState.PlayerData.LastMissionCompleted) || !gameState.PlayerData.CompletedRepeatableMissions.TryGetValue(ref1.id, out completeTime))
				{
					currentMissionRef = ref1;
					break;
				}

				if (completeTime < oldestCompleteTime)
				{
					currentMissionRef = ref1;
					oldestCompleteTime = completeTime;
				}
			}


			return currentMissionRef == missionRef;
		}

				
		#endregion

		/// <summary>
		/// Counts as purchased when owned directly, or when the owned upgrade of the same parameter
		/// has more parent levels, meaning this one was passed on the way up.
		/// </summary>
		public bool IsUpgradePurchaised(string item_id, string upgrade_id)
		{
			if (gameState.Inventory.HasUpgrade(item_id, upgrade_id))
				return true;

			UpgradeRef upgradeRef = reference.Get<UpgradeRef>(upgrade_id);
			UpgradeRef higherLevelUpgradeInGroup = RefUtils.GetUpgradeByType(reference, upgradeRef.parameter_id, gameState.Inventory.GetUpgrades(item_id));
			if (higherLevelUpgradeInGroup != null && upgradeRef.parent_levels_count < higherLevelUpgradeInGroup.parent_levels_count)
			{
				return true;
			}


			return false;
		}

		public bool IsUpgradeLocked(string item_id, string upgrade_id)
		{
			return (GetUpgradeLockStatus(item_id, upgrade_id) != UpgradeLockStatus.Unlocked);
		}

		/// <summary>
		/// The checks run in order and the first failure decides the status: missing parents (not
		/// required for whole-tier upgrades), tier above the item's current upgrade tier,
		/// sequential evolution, and a missing or hidden store item. Level 0 and whole-tier
		/// upgrades are then unlocked. Otherwise the item's upgrade count must reach
		/// UpgradeCounts[level-1]; a level 2 upgrade reads index 1.
		/// </summary>
		public UpgradeLockStatus GetUpgradeLockStatus(string itemId, string upgradeId)
		{
			UpgradesData playerUpgrades = gameState.Inventory.GetUpgrades(itemId);
			UpgradeRef upgrRef = reference.Get<UpgradeRef>(upgradeId);

			foreach (UpgradeRef parent in upgrRef.Parents)
			{
				if (upgrRef.parameter_id != UpgradeType.weapon_upgrade_whole_tier && !playerUpgrades.ContainsValue(parent.id))
					return UpgradeLockStatus.IncorrectUpgradeId;
			}

			int upgradeTier = InventoryUtils.GetUpgradeTier(reference, itemId, playerUpgrades);
			if (upgrRef.tier > upgradeTier)
				return UpgradeLockStatus.BadUpgradeTier;

			// Sequential weapon evolution
			EntityRef item = reference.Get<EntityRef>(itemId);
			var playerWeaponRef = item as PlayerWeaponRef;
			
			// The weapon's tier is the floor of its stars, so 3.5 stars means tier 3, which needs
			// an evolved weapon of tier 2 or higher.
			if (consts.enableSequentialWeaponEvolution
					&& playerWeaponRef != null
					&& upgrRef.parameter_id == UpgradeType.weapon_parameter_evolution_tier
					&& !HasEvolvedWeaponOfPrevTier(playerWeaponRef.typeRef.weapon_type, (int) Math.Floor(playerWeaponRef.stars))
			)
			{
				return UpgradeLockStatus.EvolutionOfPrevTierRequired;
			}

			StoreItemRef storeItemRef = null;
			if (playerWeaponRef != null)
			{
				storeItemRef = GetStoreItemForWeaponUpgrade(playerWeaponRef, upgrRef as WeaponUpgradeRef);
			}
			else
			{
				storeItemRef = GetStoreItemOf(upgrRef.id);
			}
			if (storeItemRef == null || storeItemRef.Get_hidden())
				return UpgradeLockStatus.CantBeBought;

			int currentLevel = upgrRef.level;
			if (currentLevel == 0)
				return UpgradeLockStatus.Unlocked;

			if (upgrRef.parameter_id == UpgradeType.weapon_upgrade_whole_tier)
				return UpgradeLockStatus.Unlocked;

			UpgradeRequirementsRef upgradeRequirements = upgrRef.GetUpgradeRequirements();
			if (GetUpgradesNumber(itemId) < upgradeRequirements.UpgradeCounts[currentLevel - 1])
				return UpgradeLockStatus.UpgradeRequirementsNotMet;

			return UpgradeLockStatus.Unlocked;
		}

		/// <summary>
		/// Tiers 1 and below have no previous tier to require. Example: tier 3 needs a highest
		/// evolved tier of at least 2 for this weapon type.
		/// </summary>
		public bool HasEvolvedWeaponOfPrevTier(WeaponType weaponType, int currentWeaponTier)
		{
			if (currentWeaponTier <= 1) 
				return true;
			var maxEvolvedTier = GetMaxEvolvedWeaponTier(weaponType);
			return maxEvolvedTier >= currentWeaponTier - 1;
		}
	}
}
