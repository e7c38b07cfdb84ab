/*
 * Decides which store items a player may see and buy, grants bought items and equips them, judges
 * whether a mission can be played, and supports crafting and post-fight drops. All of it reads and
 * writes shared state on gameState (Inventory and PlayerData) and looks up static definitions
 * through reference. _storeRules, _currencyRules, _endlessModeRules and _callbackReceiver handle
 * inventory counts, currency, endless-mode timing and UI notification. A purchase enters
 * AddStoreItem and is routed by item type to an AddBought helper. Equipping enters EquipItem,
 * which asks _storeRules.CanItemBeEquipped first. Mission availability combines the completion,
 * reset-timer, requirement and lock checks defined here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using LitJson;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public partial class PlayRules : IItemVendor
	{
		/// <summary>
		/// Plain refs are always available. Segmented ones pass through the filters in this order:
		/// four weapon-ownership checks, the craft-part count window, the real-money-spent window,
		/// then the mission checks. A store item whose craft recipe already has owned ingredients
		/// returns true before the mission checks, but only after the earlier filters.
		/// </summary>
		public bool IsItemAvailable(EntityRef item)
		{
			var basePack = item as SegmentatedEntityRef;
			if (basePack == null)
				return true;

			if (!CheckWeaponsOwnershipSome(true, basePack.OwnsSomeGuns))
				return false;
			if (!CheckWeaponsOwnershipAll(true, basePack.OwnsAllGuns))
				return false;
			if (!CheckWeaponsOwnershipSome(false, basePack.NotOwnsSomeGuns))
				return false;
			if (!CheckWeaponsOwnershipAll(false, basePack.NotOwnsAllGuns))
				return false;
			// CraftWeaponRecipe, PartsLowLimit and PartsHighLimit are read by the same index, so
			// both limit lists need at least as many entries as the recipe list. Only the first
			// ingredient of each recipe is counted. A null or empty recipe list passes.
			var parts = basePack.CraftWeaponRecipe;
			var partsMatch = parts == null || parts.Count == 0;
			if (!partsMatch)
			{
				for (var i = 0; i < parts.Count; i++)
				{
					var highLimitPart = reference.Get<CraftRecipeRef>(parts[i]);
					var itemCount = _storeRules.GetCountableItemCount(highLimitPart.ingredients[0].craftPartId);
					// One recipe inside its inclusive window is enough. For example, 3 parts owned
					// with limits 2..5 matches even if every other recipe misses.
					if (itemCount >= basePack.PartsLowLimit[i] && itemCount <= basePack.PartsHighLimit[i])
						partsMatch = true;
				}
			}
			if (!partsMatch)
				return false;

			var spentMoneyLow = basePack.SpentMoneyLowLimit;
			var spentMoneyHigh = basePack.SpentMoneyHighLimit;
			// The window applies only when both limits are non-zero, and both bounds are
			// exclusive. With low 5 and high 50, a spend of 5 fails, 10 passes and 50 fails.
			if (spentMoneyLow != 0f && spentMoneyHigh != 0f)
			{
				if (gameState.PlayerData.RealMoneySpent <= spentMoneyLow || gameState.PlayerData.RealMoneySpent >= spentMoneyHigh)
					return false;
			}

			var storeItem = item as StoreItemRef;
			if (storeItem != null && storeItem.craftRecipe != null && _storeRules.GetAmountOfIngredients(storeItem.craftRecipe) > 0)
			{
				//if store item has unlocked craft recipe, it means it doesn't have other segmentation requirements
				return true;
			}

			// A completed blocking mission hides the item, and a required mission must be
			// completed. Repeatable completions count for both checks, because IsMissionCompleted
			// also reads CompletedRepeatableMissions.
			var blockingMission = basePack.BlockingMission;
			if (!string.IsNullOrEmpty(blockingMission) && IsMissionCompleted(blockingMission))
				return false;
			var requiredMission = basePack.RequiredMission;
			if (!string.IsNullOrEmpty(requiredMission) && !IsMissionCompleted(requiredMission))
				return false;

			return true;
		}

		public long GetCountableItemCount(string id)
		{
			return gameState.Inventory.GetCountableItemCount(id);
		}

		/// <summary>
		/// Every listed weapon's ownership must equal owns. With owns false, none of them may be
		/// owned. A null or empty list passes.
		/// </summary>
		private bool CheckWeaponsOwnershipAll(bool owns, List<string> ids)
		{
			if (ids == null)
				return true;

			foreach (var id in ids)
			{
				if (gameState.Inventory.HasWeapon(id) != owns)
					return false;
			}

			return true;
		}

		/// <summary>
		/// At least one listed weapon must match owns. A null or empty list passes rather than
		/// failing.
		/// </summary>
		private bool CheckWeaponsOwnershipSome(bool owns, List<string> ids)
		{
			if (ids == null || ids.Count == 0)
				return true;
			
			foreach (var id in ids)
			{
				if (gameState.Inventory.HasWeapon(id) == owns)
					return true;
			}

			return false;
		}

		public string GetRandomBot()
		{
			var bots = reference.GetAll<StaticBotRef>();

			// The null-conditional yields null when GetRandom returns null.
			return bots.GetRandom()?.id;
		}

		/// <summary>
		/// Adds upgrades greedily, starting from the unit set's base power, until the accumulated
		/// power reaches weaponPower. Each upgrade type holds one upgrade and keeps the strongest
		/// one seen, and only the power gained counts. Example with base 100 and target 150: type X
		/// at 30 gives 130, type X at 45 replaces it and gives 145, type Y at 10 gives 155, and the
		/// loop then stops.
		/// </summary>
		public UpgradesData GetBotBaseUpgrades(long weaponPower, string unitSetId)
		{
			var upgrades = new UpgradesData();
			var unitSet = reference.Get<BaseUnitSetRef>(unitSetId);
			var upgradeList = BaseUpgradeRef.GetAllUpgradesForBots(reference);
			if (upgradeList == null)
				return upgrades;
			var upgradeGroups = new Dictionary<UpgradeType, long>();

			var totalPower = unitSet.power;
			foreach (var l in upgradeList)
			{
				if (weaponPower <= totalPower)
					break;

				long powerForType;
				// On the first sighting of a type, the failed TryGetValue leaves powerForType at
				// 0. The branch below then credits that upgrade's full power.
				if (!upgradeGroups.TryGetValue(l.parameter_id, out powerForType))
				{
					upgradeGroups.Add(l.parameter_id, l.power);
					upgrades.Add(l.parameter_id, l.id);
				}

				if (l.power > powerForType)
				{
					totalPower += l.power - powerForType;
					upgrades[l.parameter_id] = l.id;
					upgradeGroups[l.parameter_id] = l.power;
				}
			}
			return upgrades;
		}

		/// <summary>
		/// Prefers the new price when it is positive and otherwise falls back to the regular price.
		/// A null or empty currency, or one that matches neither price currency, gives 0.
		/// </summary>
		public static long GetPrice(IStoreItemPriceInfoProvider item, string currency)
		{
			var price = GetNewPrice(item, currency);
			return price > 0 ? price : GetRegularPrice(item, currency);
		}

		public static long GetNewPrice(IStoreItemPriceInfoProvider item, string currency)
		{
			if (string.IsNullOrEmpty(currency))
				return 0;
			// The main currency is checked first, so if both currencies are the same, the main
			// price is returned.
			if (item.GetMainPriceCurrency() == currency)
				return item.GetNewMainPrice();
			if (item.GetSecondaryPriceCurrency() == currency)
				return item.GetNewSecondaryPrice();

			return 0;
		}

		public static long GetRegularPrice(IStoreItemPriceInfoProvider item, string currency)
		{
			if (string.IsNullOrEmpty(currency))
				return 0;
			if (item.GetMainPriceCurrency() == currency)
				return item.GetMainPrice();
			if (item.GetSecondaryPriceCurrency() == currency)
				return item.GetSecondaryPrice();

			return 0;
		}

		public static int GetLock(IStoreItemPriceInfoProvider item, string currency)
		{
			// A level lock is reported only for the main-price currency. Secondary or unknown
			// currencies give 0.
			if (!string.IsNullOrEmpty(currency))
			{
				if (currency == item.GetMainPriceCurrency())
					return item.GetLevelLock();
			}

			return 0;
		}

		/// <summary>
		/// Dispatches on the runtime type of storeItem.item, and the first matching branch wins. A
		/// type that is both ICountableRef and CurrencyRef is therefore granted as a countable.
		/// Clan items and unmatched types return false. PVPEventLeagueRef is accepted without
		/// granting anything here. Only the currency branches look at fromIap.
		/// </summary>
		public virtual bool AddStoreItem(StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride)
		{
			var entity = storeItem.item;
			if (entity is IClanItem) return false;

			if (entity is EarlyUnlockItemRef)
			{
				AddBoughtEarlyUnlock(storeItem, withAnalytic, sourceOverride);
				return true;
			}

			if (entity is ArmorRef)
			{
				AddBoughtArmor(storeItem, withAnalytic, eventSource, sourceOverride);
				return true;
			}
			if (entity is PlayerWeaponRef)
			{
				AddBoughtWeapon(storeItem, withAnalytic, eventSource, sourceOverride);
				return true;
			}

			if (entity is SupportDroneRef)
			{
				AddBoughtSupportDrone(storeItem, withAnalytic);
				return true;
			}
			if (entity is SupportDroneWeaponRef)
			{
				AddBoughtSupportDroneWeapon(storeItem, withAnalytic, eventSource, sourceOverride);
				return true;
			}

			if (entity is BaseUnitSetRef)
			{
				AddBoughtBaseUnitSet(storeItem, withAnalytic);
				return true;
			}
			if (entity is ICountableRef)
			{
				AddBoughtCountable(storeItem, withAnalytic, eventSource, sourceOverride);
				return true;
			}
			if (entity is CurrencyRef)
			{
				// IAP purchases of currency are always recorded with EventSource.IAP, overriding
				// eventSource.
				AddCurrency(storeItem.Get_amount(), entity.id, fromIap ? EventSource.IAP : eventSource, withAnalytic, sourceOverride);
				return true;
			}

			if (entity is VaultCurrencyPercentRef)
			{
				// The amount comes from GetVaultCurrencyPercentAmount and is credited to whichever
				// currency _currencyRules reports as the vault currency.
				AddCurrency(GetVaultCurrencyPercentAmount(entity as VaultCurrencyPercentRef), _currencyRules.GetVaultCurrency(), fromIap ? EventSource.IAP : eventSource, withAnalytic, sourceOverride);
				return true;
			}

			if (entity is PlayerBodySkinRef)
			{
				AddBoughtBodySkin(storeItem, withAnalytic, eventSource, sourceOverride);
				return true;
			}
			
			if (entity is PVPEventLeagueRef)
			{
				return true;
			}

			return false;
		}

		public void SetLastRequestTime(DateTime lastRequestSendingTime)
		{
			gameState.lastRequestTime = lastRequestSendingTime;
		}

		public void AddCheatArmor(string id)
		{
			// Builds the armor data with CreateArmorData and adds it straight to inventory,
			// bypassing the purchase path.
			gameState.Inventory.AddArmor(CreateArmorData(id));
		}

		public long GetAmount(CountableItemType type)
		{
			return GetAmount(CountableItem.id(type));
		}

		public long GetAmount(string id)
		{
			return _storeRules.GetCountableItemCount(id);
		}

		/// <summary>
		/// Zero damage is a successful no-op. With durability 100 and 60 already suffered: adding
		/// 30 stores 90 and returns true. Adding 39.6 rounds (99.6 + 0.5 truncated) to 100, which
		/// removes the armor and returns true. Adding 50 gives 110, which returns false and leaves
		/// the armor untouched. With no armor equipped, the result is false.
		/// </summary>
		public bool SetArmorSufferedDamageAfterMission(float sufferedDamage)
		{
			if (sufferedDamage == 0f)
				return true;

			var armor = gameState.Inventory.GetEquippedArmor();
			if (armor != null)
			{
				var totalDamage = armor.SufferedDamage + sufferedDamage;
				var armorRef = reference.Find<ArmorRef>(armor.Id);
				if (armorRef.durability > totalDamage)
				{
					armor.SufferedDamage += sufferedDamage;
					return true;
				}
				else if (armorRef.durability == (int)(totalDamage + 0.5f))
				{
					gameState.Inventory.RemoveEquippedArmor();
					return true;
				}
			}
			return false;
		}

		public void EquipItem(string id, int inventoryIndex)
		{
			EquipItem(id, inventoryIndex, true);
		}

		public void EquipItem(string id, int inventoryIndex, bool withAnalytic)
		{
			// Equips nothing unless the store rules allow it.
			if (!_storeRules.CanItemBeEquipped(id, inventoryIndex))
				return;

			var entity = reference.Get<EntityRef>(id);
			// Armor, base unit sets and body skins notify _callbackReceiver directly. Weapons and
			// drone weapons go through EquipWeapon and EquipSupportDroneWeapon instead.
			if (entity is ArmorRef)
			{
				gameState.Inventory.EquipArmor(entity.id);
				_callbackReceiver.OnEquipItem(id);
				return;
			}

			var weaponRef = entity as PlayerWeaponRef;
			if (weaponRef != null)
			{
				EquipWeapon(weaponRef.id);
				return;
			}

			var baseUnitSetRef = entity as BaseUnitSetRef;
			if (baseUnitSetRef != null)
			{
				gameState.Inventory.EquipBaseUnitSet(entity.id);
				_callbackReceiver.OnEquipItem(id);
			}
			
			var supportDroneWeaponRef = entity as SupportDroneWeaponRef;
			if (supportDroneWeaponRef != null)
			{
				// Drone weapons are equipped by inventory slot, not by id.
				EquipSupportDroneWeapon(inventoryIndex);
				return;
			}

			var playerBodySkinRef = entity as PlayerBodySkinRef;
			if (playerBodySkinRef != null)
			{
				gameState.Inventory.EquipBodySkin(entity.id);
				_callbackReceiver.OnEquipItem(id);
				return;
			}
		}

		public bool CanItemBeEquipped(string id, int inventoryIndex)
		{
			// Types not listed here are equippable by default. Drone weapons are judged only by
			// the slot index.
			var entity = reference.Get<EntityRef>(id);
			if (entity is ArmorRef)
			{
				return gameState.Inventory.CanArmorBeEquipped(entity.id);
			}

			if (entity is PlayerWeaponRef)
			{
				return gameState.Inventory.CanWeaponBeEquipped(entity.id);
			}

			if (entity is BaseUnitSetRef)
			{
				return gameState.Inventory.CanBaseUnitSetBeEquipped(entity.id);
			}
			
			if (entity is SupportDroneWeaponRef)
			{
				return gameState.Inventory.CanSupportDroneWeaponBeEquipped(inventoryIndex);
			}

			if (entity is PlayerBodySkinRef)
			{
				return gameState.Inventory.CanBodySkinBeEquipped(entity.id);
			}
			
			return true;
		}
		
		/// <summary>
		/// Clears the active mission, both duel states, the PvP bot and the invasion mission, and
		/// resets the endless-mode reward index. The next session then starts with none of this
		/// left over.
		/// </summary>
		public void StartGame()
		{
			if (gameState.ActiveMissionID != null)
				gameState.ActiveMissionID = null;
			ResetEndlessModeRewardIndex();

			if(gameState.ActiveDuelData != null)
				gameState.ActiveDuelData = null;

			if(gameState.ActiveChallengeDuelData != null)
				gameState.ActiveChallengeDuelData = null;

			gameState.PvPBot = string.Empty;

			if (!string.IsNullOrEmpty(gameState.ActiveInvasionMissionID))
				gameState.ActiveInvasionMissionID = string.Empty;
		}

		public void StartMission(string missionID, DateTime startTime)
		{
			// Only PvP walled-garden bot missions cost energy, unless the tutorial marks PvP as
			// free. They also reset consecutivePvpFinds.
			var pvpRef = reference.Find<PVPWalledGardenBotRef>(missionID);
			if (pvpRef != null)
			{
				if (!gameState.TutorialData.PVPIsFree())
					ConsumeOneEnergy(startTime);
				gameState.consecutivePvpFinds = 0;
			}
			gameState.ActiveMissionID = missionID;
			gameState.LastPlayedMissionID = missionID;
			// When the ad wrapper instance exists, both variants of the CVA offer are preloaded.
			if (AAds_Wrapper.Instance != null)
			{
				AAds_Wrapper.Instance.PreloadCurrentMissionCVAs(GetCVAOffer(true));
				AAds_Wrapper.Instance.PreloadCurrentMissionCVAs(GetCVAOffer(false));
			}
		}

		/// <summary>
		/// Counts upgrade levels on an owned weapon or unit set: each installed upgrade contributes
		/// itself plus its parent levels. Upgrades with parent_levels_count 2 and 0 give 3 + 1 = 4.
		/// Items that are neither give 0.
		/// </summary>
		public int GetUpgradesNumber(string itemId)
		{
			if (!gameState.Inventory.HasWeapon(itemId) && !gameState.Inventory.HasUnitSet(itemId))
				return 0;
			
			var i = 0;
			foreach (var upgrade in gameState.Inventory.GetUpgrades(itemId))
			{
				var upgradeRef = reference.Get<UpgradeRef>(upgrade.Value);
				i += upgradeRef.parent_levels_count + 1;
			}
			return i;
		}

		/// <summary>
		/// Applies each cheat field that is set, in this fixed order. A reset in the same cheat
		/// therefore wipes the drone weapon and craft parts that were just added.
		/// </summary>
		private void CheatSupportDrone(Cheat cheat)
		{
			if (cheat.addSupportDroneWeapon != null)
				CheatAddSupportDroneWeapon(cheat.addSupportDroneWeapon);
			// addCraftPart must be non-null, since only its item id is tested.
			if (!string.IsNullOrEmpty(cheat.addCraftPart.item))
				CheatAddCraftPart(cheat.addCraftPart.item, cheat.addCraftPart.count);
			if (cheat.setSupportDroneLevel > 0)
				CheatSetSupportDroneLevel(cheat.setSupportDroneLevel);
			if (cheat.unequipAllSupportDroneWeapons)
				CheatUnequipAllSupportDroneWeapons();
			if (cheat.resetSupportDrone)
				CheatResetSupportDrone();
			if (cheat.upgradeEquippedDroneWeapons)
				CheatUpgradeEquippedDroneWeapons();
		}

		private void CheatAddSupportDroneWeapon(string droneWeaponId)
		{
			gameState.Inventory.AddSupportDroneWeapon(droneWeaponId);
			_callbackReceiver.OnAddSupportDroneWeapon(droneWeaponId);
		}

		private void CheatAddCraftPart(string craftPartId, long count)
		{
			gameState.Inventory.AddCountableItem(craftPartId, count);
		}

		/// <summary>
		/// The requested level must exist among the SupportDroneLevelRef entries. Its xp_req
		/// becomes the drone's XP.
		/// </summary>
		private void CheatSetSupportDroneLevel(int level)
		{
			var levelRef = reference.GetAll<SupportDroneLevelRef>().Find(l => l.level == level);
			gameState.Inventory.SetSupportDroneXp(levelRef.xp_req);
		}

		private void CheatUnequipAllSupportDroneWeapons()
		{
			gameState.Inventory.UnequipAllSupportDroneWeapons();
		}

		/// <summary>
		/// Unequips before clearing weapons, removes every craft part, and then drops the drone
		/// back to level 1.
		/// </summary>
		private void CheatResetSupportDrone()
		{
			gameState.Inventory.UnequipAllSupportDroneWeapons();
			gameState.Inventory.ClearAllDroneWeapons();
			gameState.Inventory.RemoveAllCountableItemsOfType<CraftPartRef>(reference);
			CheatSetSupportDroneLevel(1);
		}

		/// <summary>
		/// For each equipped slot, sets the weapon's XP to the xp_req of a level chosen for that
		/// weapon. The first matching level is taken, then replaced by any stronger one whose power
		/// stays below the drone's current level power. Because &amp;&amp; binds tighter than ||,
		/// levels of 10, 20 and 40 under a drone power of 30 end at 20.
		/// </summary>
		private void CheatUpgradeEquippedDroneWeapons()
		{
			var indexes = gameState.Inventory.GetEquippedSupportDroneWeaponsIndexes().ToList();
			var droneRef = GetCurrentSupportDroneRef();	
			var l = this.GetCurrentUpgradableLevel<SupportDroneLevelRef>(droneRef, 0);
			var refs = reference.GetAll<SupportDroneWeaponLevelRef>();
			for (var j = 0; j < indexes.Count; j++)
			{
				var index = indexes[j];
				var weaponId = gameState.Inventory.GetSupportDroneWeaponId(index);
				SupportDroneWeaponLevelRef levelRef = null;
				for (var i = 0; i < refs.Count; i++)
				{
					var r = refs[i];
					if (r.item_id != weaponId)
						continue;
					
					if (levelRef == null || levelRef.power < r.power && r.power < l.power)
						levelRef = r;
				}
				// Every equipped weapon needs at least one SupportDroneWeaponLevelRef with its id,
				// or levelRef stays null here.
				gameState.Inventory.SetSupportDroneWeaponXp(index, levelRef.xp_req); 
			}
		}

		public bool IsMissionAvailable(string id, DateTime utcNow)
		{
			// Available when the mission is uncompleted, or is the next in its set with its timer
			// expired, and also meets its requirements and is not locked. A completed repeatable
			// mission counts as completed, so it reopens only through the set-and-timer path.
			return (!IsMissionCompleted(id) || (IsNextMissionInSet(id) && !IsMissionLockedByTimer(id, utcNow))) &&
					IsMissionRequirementsMet(id, utcNow) && 
					!IsMissionLocked(id);
		}

		public bool IsMissionLockedByTimer(string id, DateTime utcNow)
		{
			return IsMissionLockedByTimer(id, utcNow, ignoreLastCompleted: false);
			
		}

		public bool IsMissionLockedByTimer(string id, DateTime utcNow, bool ignoreLastCompleted)
		{
			// When ignoreLastCompleted is set, the last completed mission is never timer-locked.
			if(ignoreLastCompleted && id == gameState.PlayerData.LastMissionCompleted)
				return false;

			var missionRef = reference.Get<MissionRef>(id);
			DateTime timestamp;
			// reset_timer is in seconds and applies only when it is positive and a completion
			// timestamp exists. With 3600 and completion at 10:00, the mission is locked until
			// just before 11:00.
			if (missionRef.reset_timer > 0 && gameState.PlayerData.CompletedRepeatableMissions.TryGetValue(id, out timestamp))
			{
				var resetTime = timestamp + new TimeSpan(0, 0, missionRef.reset_timer);
				if (utcNow < resetTime)
					return true;
			}
			return false;
		}
 
		public bool IsMissionCompleted(string id)
		{
			return IsMissionCompleted(id, ignoreLastCompleted: false);
		}
		
		public bool IsMissionCompleted(string id, bool ignoreLastCompleted)
		{
			// When ignoreLastCompleted is set, the last completed mission reads as not completed.
			if(ignoreLastCompleted && gameState.PlayerData.LastMissionCompleted == id)
				return false;

			var completed = gameState.PlayerData.CompletedMissions.Contains(id);
			if (completed)
				return true;
			DateTime timestemp;
			if (gameState.PlayerData.CompletedRepeatableMissions.TryGetValue(id, out timestemp))
				return true;

			return false;
		}

		public bool IsMissionRequirementsMet(string id, DateTime now)
		{
			var mission = reference.Get<MissionRef>(id);
			
			// Endless missions depend only on the endless-mode schedule.
			if (mission.mission_type == MissionType.endless)
			{
				return _endlessModeRules.CanPlayNow(now);
			}

			// Trial missions and missions without a weapon requirement pass. Otherwise an equipped
			// weapon of the required type must pass the tier check and reach the required power.
			// Elite missions measure the weapon's evolve power instead of its normal power.
			if (mission.mission_type != MissionType.trial && mission.weapon_required != WeaponType.None)
			{
				var equippedWeapon = GetEquippedWeaponByType(mission.weapon_required);
				if (equippedWeapon != null)
				{
					if (!IsWeaponAvailableOnMissionByTier(mission, equippedWeapon))
						return false;

					var power = !mission.IsElite
						? Zenmetor.ContractKiller3.Model.InventoryUtils.GetPower(reference, equippedWeapon, gameState.Inventory)
						: Zenmetor.ContractKiller3.Model.InventoryUtils.GetEvolvePower(reference, equippedWeapon.id, equippedWeapon, gameState.Inventory);
					return power >= mission.weapon_power_required;
				}
				return false;
			}
			return true;
		}

		public bool IsWeaponEvolved(string weaponId)
		{
			return gameState.Inventory.GetUpgrades(weaponId).ContainsKey(UpgradeType.weapon_parameter_evolution_tier);
		}

		public bool IsWeaponAvailableOnMissionByTier(MissionRef mission, PlayerWeaponRef weapon)
		{
			// After the elite unlock mission is completed, elite missions ignore the tier range.
			// They require the weapon's whole star tier to equal the chapter's elite tier, so 5.5
			// stars against 5.0 passes, and the weapon must also be evolved.
			if (mission.IsElite && IsMissionCompleted(consts.EliteTierRequirementsUnlockMission))
			{
				var isOnFinalTierElite = (int) Math.Floor(weapon.stars) == 
					(int) Math.Floor(mission.chapter_ref.requiredEliteWeaponTier);
				var isEvolvedWeapon = IsWeaponEvolved(weapon.id);
				return isOnFinalTierElite && isEvolvedWeapon;
			}

			// A max tier of zero or less means no tier restriction. Otherwise the stars must fall
			// within the inclusive min..max range.
			if (mission.max_weapon_tier_required <= 0)
				return true;

			if (weapon.stars < mission.min_weapon_tier_required || weapon.stars > mission.max_weapon_tier_required)
				return false;

			return true;
		}

		public bool IsMissionLocked(string id)
		{
			return IsMissionLocked(id, ignoreLastCompleted: false);
		}

		/// <summary>
		/// Locked while any parent is missing from both completion collections, or while any
		/// blocking mission is completed.
		/// </summary>
		public bool IsMissionLocked(string id, bool ignoreLastCompleted)
		{
			if(ignoreLastCompleted && id == gameState.PlayerData.LastMissionCompleted)
				return false;

			var mission = reference.Get<MissionRef>(id);
			for (int i = 0; i < mission.Parents.Count; i++)
			{
				var parentId = mission.Parents[i].id;
				// With ignoreLastCompleted, a parent that was the last completed mission is
				// treated as not yet done, so the child stays locked.
				if (ignoreLastCompleted && parentId == gameState.PlayerData.LastMissionCompleted)
					return true;
				if (!gameState.PlayerData.CompletedMissions.Contains(parentId)
				&& !gameState.PlayerData.CompletedRepeatableMissions.ContainsKey(parentId))
					return true;
			}

			for (int i = 0; i < mission.blocking_completed_missions.Count; i++)
			{
				if (IsMissionCompleted(mission.blocking_completed_missions[i]))
					return true;
			}
			return false;
			
		}

		private bool IsMissionLockedByOther(string baseMission, string lockedByMission)
		{
			// True when lockedByMission lists baseMission among its obsolete missions.
			return reference.Get<MissionRef>(lockedByMission).obsolete_missions.Contains(baseMission);
		}

		private void CheckForNewLimitedTimeOffersForLevel(int level, DateTime now)
		{
			foreach (var lto in reference.GetAll<LimitedTimeOfferRef>())
			{
				// Offers with level 0 or less are never started by level. A match starts a
				// watchdog that expires duration_hours after now.
				if (lto.level > 0 && lto.level == level)
				{
					AddWatchdogItem(lto.id, now.AddHours(lto.duration_hours));
				}
			}
		}

		private void CheckForNewLimitedTimeOffersForMission(MissionRef mission, DateTime now)
		{
			foreach (var lto in reference.GetAll<LimitedTimeOfferRef>())
			{
				// Offers without a mission id are skipped here. A matching offer gets the same
				// watchdog expiry as the level-based ones.
				if (!String.IsNullOrEmpty(lto.mission_id) && lto.mission_id == mission.id)
				{
					AddWatchdogItem(lto.id, now.AddHours(lto.duration_hours));
				}
			}
		}
		
		//=================================== Crafting =================================================
		public bool CanCraftItem(EntityRef itemRef)
		{
			// Clan items are never craftable and always-addable refs always are. Any WeaponRef and
			// body skins defer to the inventory's add checks. Every other type gives false.
			if (itemRef is IClanItem)
				return false;
			if (itemRef is IAlwaysAddableRef)
				return true;
			if (itemRef is WeaponRef)
				return gameState.Inventory.CanWeaponBeAdded(itemRef.id);
			if (itemRef is PlayerBodySkinRef)
				return gameState.Inventory.CanBodySkinBeAdded(itemRef.id);

			return false;
		}

		/// <summary>
		/// Null gives false and an empty linkedStoreItems gives true. Any always-addable linked
		/// item returns true at once. Otherwise the result is false if any linked item already has
		/// enough ingredients or cannot be added.
		/// </summary>
		private bool CanBeAddedCraftingPart(CraftPartRef partRef)
		{
			if (partRef == null)
				return false;
			var result = true;
			foreach (var storeItem in partRef.linkedStoreItems)
			{
				var entity = storeItem.item;
				if (entity is IAlwaysAddableRef)
					return true;
				if (IsEnoughIngredientsForRecipe(storeItem.craftRecipe) || !CanAddItem(entity.id))
					result = false;
			}
			return result;
		}

		public bool IsEnoughIngredientsForRecipe(CraftRecipeRef recipe)
		{
			// An empty ingredient list counts as enough, because All is true on an empty sequence.
			return recipe.ingredients.All(i => gameState.Inventory.GetCountableItemCount(i.craftPartId) >= i.amount);
		}

		/// <summary>
		/// Sums the owned counts of every ingredient part without regard to the required amounts.
		/// Owning 3 of A and 7 of B gives 10.
		/// </summary>
		public long GetCountOfIngredients(CraftRecipeRef recipe)
		{
			var ingrCount = 0L;
			recipe.ingredients.ForEach(i =>
			{
				ingrCount += gameState.Inventory.GetCountableItemCount(i.craftPartId);
			});
			return ingrCount;
		}

		public void ConsumeIngredientByRecipe(CraftRecipeRef recipe)
		{
			// Parts with a zero count are skipped. Otherwise the full amount is requested, and the
			// count is never compared with amount here.
			recipe.ingredients.ForEach(i =>
			{
				if (gameState.Inventory.GetCountableItemCount(i.craftPartId) > 0)
					gameState.Inventory.ConsumeItem(i.craftPartId, i.amount);
			});
		}

		public List<StoreItemRef> GetDropForMission(bool win, string missionId)
		{
			// Losses, and missions that resolve to null, yield an empty list.
			if (win)
			{
				var mission = reference.Get<MissionRef>(missionId);
				if (mission != null)
				{
					return GenerateDrop(mission.Get_dropGroup_id());
				}
			}
			return new List<StoreItemRef>();
		}

		public List<StoreItemRef> GetDropForDuel(bool win)
		{
			if (win)
			{
				// Duel drops are chosen by the player's base tier.
				var tier = Zenmetor.ContractKiller3.Model.InventoryUtils.GetBaseTier(reference, gameState.Inventory);

				return GenerateDrop(GetPVPDropGroup(tier));
			}
			return new List<StoreItemRef>();
		}

		public string GetPVPDropGroup(float tier)
		{
			var dropGroup = string.Empty;
			var pvpDropRefs = reference.GetAll<PVPDropRef>();
			if (pvpDropRefs != null)
			{
				// The tier must match exactly. With no match, the empty string is returned as the
				// drop group.
				var pvpDropRef = pvpDropRefs.Find(d => d.tier == tier);
				if (pvpDropRef != null)
				{
					dropGroup = pvpDropRef.Get_dropGroup_id();
				}
			}

			return dropGroup;
		}

		public bool IsDropAvailable()
		{
			return true;
		}
	} 
}
