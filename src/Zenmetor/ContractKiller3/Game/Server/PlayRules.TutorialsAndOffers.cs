/*
 * Recomputes subscription benefits on the game state, moves the drone, support drone, elite mode
 * and MDU tutorials forward, and picks rewards and video offers from reference data. Most methods
 * read tables through `reference` and change `gameState`. ActualizeBenefits writes
 * `maxEnergyBonus`, which GetMaxEnergy then reads. Offer lookups skip any offer whose id has a
 * watchdog entry, so AddWatchdogItem hides an offer and RemoveWatchdogItems shows it again. The
 * tutorial setters reject any state that is not greater than the current one.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Zenmetor.StringInterning;
	using Zenmetor.ContractKiller3.Model;

	public partial class PlayRules : IItemVendor
	{
		/// <summary>
		/// All benefit totals are reset and then summed again from the current subscriptions, so
		/// repeated calls do not pile up bonuses. Each subscription's product id is matched to an
		/// IAPRef, and that IAPRef's store item id is used to look up the SubscriptionRef.
		/// </summary>
		public void ActualizeBenefits(DateTime refreshTime)
		{
			// empty persistent server data
			gameState.videoRewardBonusPercent = 0;
			// The old bonus is saved before the reset because the energy check at the end needs to
			// know whether a bonus was already active.
			var previousMaxEnergyBonus = gameState.maxEnergyBonus;
			gameState.maxEnergyBonus = 0;
			gameState.instantUpgrades = 0;
			gameState.endlessMode = 0;
			gameState.endlessFFW = 0;

			HashSet<string> activeProdIds = new HashSet<string>();
			foreach (SubscriptionState subscription in gameState.subscriptions)
				activeProdIds.Add(subscription.productId);

			// This query is lazy. It only runs when the foreach below walks it.
			var activeSubs = reference.GetAll<IAPRef>().Where((iapRef) => {
				return activeProdIds.Contains(iapRef.product_id);
			}).Select((IAPRef iapRef) => {
				var subs = reference.Get<SubscriptionRef>(iapRef.Get_store_item_id());
				return subs;
			});

			// The HashSet keeps each distinct benefit once, so a benefit listed by two active
			// subscriptions adds its bonus only once.
			HashSet<SubscriptionBenefitRef> benefits = new HashSet<SubscriptionBenefitRef>();
			foreach (var subRef in activeSubs)
			{
				if (subRef.benefits != null && subRef.benefits.Count > 0)
				{
					foreach (SubscriptionBenefitRef benefit in subRef.benefits)
						benefits.Add(benefit);
				}
			}

			// This starts as every skin that subscriptions granted earlier. Each skin still
			// granted is taken out of it, so after the loop it holds only the skins whose granting
			// subscription is gone.
			HashSet<string> cachedSkinsIds = new HashSet<string>(gameState.skinsAddedBySubscriptions);
			foreach (SubscriptionBenefitRef benefit in benefits)
			{
				gameState.videoRewardBonusPercent += benefit.videoRewardBonusPercent;
				gameState.maxEnergyBonus += benefit.maxEnergyBonus;
				// The boolean flags are counted, so any value above zero means at least one
				// benefit grants the feature.
				gameState.instantUpgrades += benefit.instantUpgrades ? 1 : 0;
				gameState.endlessMode += benefit.endlessMode ? 1 : 0;
				gameState.endlessFFW += benefit.endlesFFW ? 1 : 0;
				if (benefit.extraSkinsStoreItems != null && benefit.extraSkinsStoreItems.Count > 0)
				{
					foreach (string sikPID in benefit.extraSkinsStoreItems)
					{
						StoreItemRef skinItemRef = reference.Find<StoreItemRef>(sikPID);
						string skinID = skinItemRef.item_id;
						// Checking Contains keeps the list free of duplicates across refreshes.
						// The store item is still added again on every refresh.
						if (!gameState.skinsAddedBySubscriptions.Contains(skinID))
							gameState.skinsAddedBySubscriptions.Add(skinID);
						cachedSkinsIds.Remove(skinID);
						_storeRules.AddStoreItemGeneric(skinItemRef, false, false, EventSource.Subscription);
					}
				}
			}

			foreach (string removedID in cachedSkinsIds)
			{
				// An equipped skin is swapped for the default body skin before it is removed, so
				// the player is never left wearing a skin that is no longer in the inventory.
				if (gameState.Inventory.IsItemEquipped(removedID))
				{
					string defaultSkinID = RefUtils.GetString(reference, "default_player_body_skin_id");
					gameState.Inventory.EquipBodySkin(defaultSkinID);
				}

				gameState.Inventory.RemoveBodySkin(removedID);
				gameState.skinsAddedBySubscriptions.Remove(removedID);
			}

			// isFull compares against the base cap, while isMoreThanMax compares against the new
			// cap that includes the bonus just summed. Example: base 10, the bonus falls from 5 to
			// 0, and a player at 14 is cut back to 10 with the timer reset.
			bool isFull = GetEnergy() == GetBasicMaxEnergy();
			bool isMoreThanMax = GetEnergy() > GetMaxEnergy();
			// A player who was full at the base cap, with no bonus active before, now has room
			// under the raised cap, so the regeneration timer restarts from refreshTime rather
			// than from an older time. For example, with a base of 10 and a bonus of 5, a player
			// at 10 starts refilling toward 15 from now.
			if (isFull && gameState.maxEnergyBonus > 0 && previousMaxEnergyBonus == 0)
			{
				gameState.PlayerData.LastEnergyWaistOrRestore = refreshTime;
			}

			if (isMoreThanMax)
			{
				gameState.PlayerData.EnergyBars = GetMaxEnergy();
				gameState.PlayerData.LastEnergyWaistOrRestore = refreshTime;
			}
		}

		/// <summary>
		/// Returns true only when the IAP is not null, the subscription table exists, and that
		/// table is keyed by the IAP's store item id.
		/// </summary>
		public bool IsSubscription(IAPRef iap)
		{
			var dict = reference.GetRefDict<SubscriptionRef>();
			bool isSubscr = (iap != null && (dict != null) &&
					dict.ContainsKey(iap.Get_store_item_id()));
			return isSubscr;
		}

		/// <summary>
		/// Returns the first reward whose inclusive place range holds the place, or null if none
		/// does. Example: place 3 matches a range of 1 to 5.
		/// </summary>
		public PVPEventRewardRef GetEventRewardForPlace(string eventId, string bracketId, long place, bool clanEvent)
		{
			List<PVPEventRewardRef> rewards = GetRewardsForEvent(eventId, bracketId, clanEvent);
			return rewards.Find(delegate(PVPEventRewardRef reward) { return reward.place_from <= place && reward.place_to >= place; });
		}

		/// <summary>
		/// Selects the rewards whose score threshold was crossed by this update: strictly above the
		/// previous score and at or below the current one. Example: previous 100 and current 250
		/// match thresholds 150 and 250, but not 100.
		/// </summary>
		private List<PVPEventRewardRef> GetEventRewardsForParticipating(string eventId, string bracketId, bool clanEvent, long scorePrev, long scoreCurrent)
		{
			var rewards = GetRewardsForEvent(eventId, bracketId, clanEvent);
			List<PVPEventRewardRef> resultRewards = rewards.FindAll(
				delegate(PVPEventRewardRef reward) {
					return reward.score > scorePrev && reward.score <= scoreCurrent;
				}
			);

			return resultRewards;
		}

		/// <summary>
		/// Removes every craft part and then gives exactly the ingredients of the tutorial drone's
		/// recipe, so the player can craft that drone. CompleteDroneTutorial consumes these parts.
		/// </summary>
		void PrepareDroneTutorial()
		{
			gameState.Inventory.RemoveAllCountableItemsOfType<CraftPartRef>(reference);
			CraftRecipeRef recipe = GetDroneTutorialStoreItemRef().craftRecipe;
			foreach (CraftRecipeRef.Ingredient ingredient in recipe.ingredients)
				gameState.Inventory.AddCountableItem(ingredient.craftPartId, ingredient.amount);

			gameState.DroneTutorialCompleted = false;
		}

		public StoreItemRef GetDroneTutorialStoreItemRef()
		{
			// The tutorial drone's store item id is read from a reference string, so this depends
			// on that key being configured.
			string droneTutoStoreItemId = RefUtils.GetString(reference, "tutorial_drone_id");
			StoreItemRef droneStoreItemRef = reference.Get<StoreItemRef>(droneTutoStoreItemId);
			return droneStoreItemRef;
		}

		/// <summary>
		/// Uses up the recipe ingredients given by PrepareDroneTutorial, grants the drone under the
		/// Tutorial event source, and sets the completion flag.
		/// </summary>
		public void CompleteDroneTutorial()
		{
			StoreItemRef droneStoreItemRef = GetDroneTutorialStoreItemRef();
			_storeRules.ConsumeIngredients(droneStoreItemRef.craftRecipe);
			_storeRules.AddStoreItemGeneric(droneStoreItemRef, false, false, EventSource.Tutorial);
			gameState.DroneTutorialCompleted = true;
		}

		public void CompleteSupportDroneTutorial()
		{
			// The weapons are copied into a new list, so RemoveAll filters the copy. The inventory
			// must hold at least one weapon with the configured fuse id, or indexing fuses[0]
			// throws.
			List<SupportDroneWeaponData64> fuses = new List<SupportDroneWeaponData64>(gameState.Inventory.GetSupportDroneWeapons());
			string fuseItemId = RefUtils.GetString(reference, "fuse_item_to_use_in_tutorial");
			fuses.RemoveAll(w => !w.Id.Equals(fuseItemId));
			SupportDroneWeaponData64 fuse = fuses[0];

			// The fuse is equipped first, and then two of the same id and inventory index are
			// fused into it.
			EquipItem(fuse.Id, fuse.Inventory_index);

			var fusesToFuse = new List<FuseItemData>();
			fusesToFuse.Add(new FuseItemData { id = fuse.Id, count = 2, inventoryIndex = fuse.Inventory_index });
			FuseToItem(fuse.Id, fuse.Inventory_index, fusesToFuse);

			gameState.SupportDroneTutorialCompleted = true;
		}

		/// <summary>
		/// Transitions only go forward in enum order, so each state's side effects run at most
		/// once. A jump past a state skips that state's case. For example, going from Started
		/// straight to WeaponEvolutionComplete never grants the intro mission.
		/// </summary>
		public bool SetEliteModeTutorialState(EliteModeTutorialState newState)
		{
			if (newState <= gameState.EliteModeTutorialState)
				return false;

			switch (newState)
			{
				case EliteModeTutorialState.Started:
					break;
				case EliteModeTutorialState.RequiredMissionsCompleted:
					break;
				case EliteModeTutorialState.IntroMissionCompleted:
					string missionRefId = RefUtils.GetStringOrDefault(reference, "elite_mode_tutorial_intro_mission", "Elite_Mission_107");
					// The mission id comes from reference data, with a built-in fallback.
					// LastMissionCompleted is set only when the mission was not already in the
					// completed set.
					if (gameState.PlayerData.CompletedMissions.Add(missionRefId))
						gameState.PlayerData.LastMissionCompleted = missionRefId;
					break;
				case EliteModeTutorialState.IntroductionShown:
					break;
				case EliteModeTutorialState.WeaponEvolutionComplete:
					string tutorialWeapon = RefUtils.GetStringOrDefault(reference, "elite_mode_tutorial_evolution_weapon_id", "AR_Commando_XM7");
					bool isItemEquipped = gameState.Inventory.IsItemEquipped(tutorialWeapon);
					if (!isItemEquipped)
						EquipWeapon(tutorialWeapon);
					PlayerWeaponRef weaponRef = reference.Get<PlayerWeaponRef>(tutorialWeapon);
					var unlockableUpgradesForTier = InventoryUtils.GetAllWeaponUpgradesOfTier(weaponRef, 1, false);
					// Attack power is measured before the upgrades only when the weapon was
					// already equipped. OnAddIPowerItem then receives that earlier value. When the
					// weapon has just been equipped here, both steps are skipped.
					long defaultWeaponPower = 0;
					if (isItemEquipped)
						defaultWeaponPower = InventoryUtils.GetWeaponAttackPower(reference, gameState.Inventory);
					foreach (var unlockableUpgradeForTier in unlockableUpgradesForTier)
						AddBoughtWeaponUpgrade(tutorialWeapon, unlockableUpgradeForTier);
					if (isItemEquipped)
						OnAddIPowerItem(defaultWeaponPower, weaponRef);
					break;
				case EliteModeTutorialState.FirstRealMissionCompleted:
					break;
				case EliteModeTutorialState.Completed:
					break;
			}

			// The new state is stored only after its side effects have run.
			gameState.EliteModeTutorialState = newState;
			return true;
		}

		public void ConsumeRobotokenForMDUTMysteryBox()
		{
			// The robotoken count comes from reference data and defaults to 1. It matches the
			// amount granted in the GaveRoboToken step.
			long numberRobotokens = RefUtils.GetLongOrDefault(reference, "mdutFreeRobotokens", 1);
			string currency = (string)_currencyRules.GetRobotokensCurrency().id;
			ConsumeCurrency(currency, numberRobotokens, false, EventSource.Tutorial);
		}

		public void GiveMDUTMysteryBoxReward()
		{
			string mysteryBoxId = RefUtils.GetStringOrDefault(reference, "mdutMysteryBoxItem", "item_nanocrystals_1x");
			GiveRewardForMysteryBox(mysteryBoxId, "mdut");
		}

		/// <summary>
		/// param1 and param2 are used only by RobotEquipped, as the robot id and the slot name, and
		/// Skip passes them through when it recurses.
		/// </summary>
		public bool SetMDUTutorialState(MDUTutorialState newState, string param1, string param2)
		{
			if (newState <= gameState.MDUTutorialState)
				return false;

			switch (newState)
			{
				case MDUTutorialState.RobotEquipped:
					string robotId = param1;
					string robotSlotName = param2;
					_robotRules.EquipInSlot(robotId, robotSlotName);
					break;
				case MDUTutorialState.GaveRoboToken:
					long numberRobotokens = RefUtils.GetLongOrDefault(reference, "mdutFreeRobotokens", 1);
					string currency = (string)_currencyRules.GetRobotokensCurrency().id;
					AddCurrency(numberRobotokens, currency, EventSource.Tutorial, true);
					break;
				// The robotoken granted in GaveRoboToken is consumed first, and then the mystery
				// box reward is given.
				case MDUTutorialState.MysteryBoxSpun:
					ConsumeRobotokenForMDUTMysteryBox();
					GiveMDUTMysteryBoxReward();
					break;
				case MDUTutorialState.Skip:
					// Skip returns without storing Skip itself. From RobotEquipped it advances to
					// GaveRoboToken and then Completed, and the && stops before Completed if the
					// first step fails. From any other state it returns true and changes nothing.
					bool result = true;
					if (gameState.MDUTutorialState == MDUTutorialState.RobotEquipped)
					{
						result = result && SetMDUTutorialState(MDUTutorialState.GaveRoboToken, param1, param2);
						result = result && SetMDUTutorialState(MDUTutorialState.Completed, param1, param2);

					}
					return result;
			}

			gameState.MDUTutorialState = newState;
			return true;
		}

		public void AddWatchdogItem(string itemId, DateTime expirationTimeUtc)
		{
			// SpecifyKind only relabels the kind and does not convert the time. A local time
			// passed in is therefore stored unchanged and marked as UTC.
			expirationTimeUtc = DateTime.SpecifyKind(expirationTimeUtc, DateTimeKind.Utc);
			// Entries with the same id are allowed. GetWatchdogItem returns the first one, and
			// RemoveWatchdogItems removes all of them.
			gameState.WatchdogItems.Add(new WatchdogItem
			{
				Id = itemId,
				ExpirationTime = expirationTimeUtc
			});

			_callbackReceiver.OnAddWatchdogItem(itemId);
		}

		public void RemoveWatchdogItems(string itemId)
		{
			gameState.WatchdogItems.RemoveAll(w => w.Id == itemId);
		}

		public WatchdogItem GetWatchdogItem(string itemId)
		{
			return gameState.WatchdogItems.Find(wdi => wdi.Id == itemId);
		}

		public int GetPvpFindPrice()
		{
			if (gameState.TutorialData.PVPIsFree())
				return 0;

			// The price is taken from the player level's list, indexed by the number of
			// consecutive finds and clamped to the last entry. Example: with prices [0, 10, 20]
			// and 5 finds, the index becomes 2 and the price is 20.
			List<int> pricesByFind = GetPlayerLevelRef().pvp_find_prices;
			int index = gameState.consecutivePvpFinds;
			if (index >= pricesByFind.Count)
				index = pricesByFind.Count - 1;

			int price = pricesByFind[index];
			return price;
		}

		public string GetPvpFindCurrency()
		{
			return RefUtils.GetString(reference, "pvp_find_currency");
		}

		public virtual StoreItemRef GetStoreItemOf(InternedString id)
		{
			// A linear scan over every store item. It returns the first one whose item id matches,
			// or null.
			StoreItemRef storeRef = reference.GetAll<StoreItemRef>().Find((sItemRef) => {
				return sItemRef.item.id == id;
			});
			return storeRef;
		}

		public StoreItemRef FindStoreItemRefByCommonRefId(string itemId)
		{
			// itemId is the key of a reference string whose value is a store item path. The method
			// returns null when that string is missing or empty.
			var storeRefPath = RefUtils.GetStringOrDefault(reference, itemId, null);
			return !string.IsNullOrEmpty(storeRefPath) ? reference.Find<StoreItemRef>(storeRefPath) : null;
		}

		public int GetBasicMaxEnergy()
		{
			return RefUtils.GetInt(reference, "energy_max_bars");
		}

		public int GetMaxEnergy()
		{
			// The base cap plus the bonus that ActualizeBenefits last summed from subscriptions.
			int maxEnergyWithBoni = GetBasicMaxEnergy();
			maxEnergyWithBoni += gameState.maxEnergyBonus;
			return maxEnergyWithBoni;
		}

		public int GetEnergy()
		{
			return gameState.PlayerData.EnergyBars;
		}

		/// <summary>
		/// Interpolates experience between a level and the next one, using levelPercent scaled by
		/// ExpPercentPrecisionCoeff. A level above the table returns the last level's experience, a
		/// level of 0 or less counts as 1, and the top level returns its own value. Example: with a
		/// coefficient of 10000, 1000 and 2000 at 2500 give 1250.
		/// </summary>
		public int GetPlayerExpNew(int level, int levelPercent)
		{
			List<PlayerLevelRef> levels = PlayerLevelRef.GetAllSorted(reference);
			if (levels.Count < level)
				return levels[levels.Count - 1].level_experience;

			if (level <= 0)
				level = 1;

			PlayerLevelRef cl = levels[level - 1];
			if (levels.Count == level)
				return cl.level_experience;

			PlayerLevelRef nl = levels[level];
			// The difference is cast to long before multiplying, so the product does not overflow
			// int.
			long bonus = (levelPercent * ((long)(nl.level_experience - cl.level_experience))) / ExpPercentPrecisionCoeff;
			return cl.level_experience + (int)bonus;
		}

		public PVPWalledGardenBotRef GetCurrentWalledGardenBot()
		{
			List<PVPWalledGardenBotRef> bots = reference.GetAll<PVPWalledGardenBotRef>();
			// Returns the bot with the lowest order whose id is not among the completed missions,
			// or null once every bot's id is there.
			return bots.Where(m => !gameState.PlayerData.CompletedMissions.Contains(m.id)).OrderBy(m => m.order).FirstOrDefault();
		}

		public OpponentStatsPVP CreateWalledGardenOpponent(PVPWalledGardenBotRef botRef)
		{
			BaseUnitSetRef unitSet = reference.Get<Zenmetor.ContractKiller3.Model.BaseUnitSetRef>(botRef.unit_set_id);
			// The opponent is built only from the bot's unit set: its power, empty upgrades, the
			// default skin, and an empty support drone loadout.
			OpponentBasePVP baseData = new OpponentBasePVP
			{
				UnitSetId = botRef.unit_set_id,
				power = unitSet.power,
				Upgrades = new UpgradesData()
			};

			OpponentStatsPVP opponent = new OpponentStatsPVP
			{
				name = string.Empty,
				level = botRef.level,
				victoryPoints = botRef.VP,
				baseData = baseData,
				opponentSkin = RefUtils.GetString(reference, "default_player_body_skin_id"),
				supportDrone = new SupportDroneData64(),
				equippedSupportDroneWeapons = new List<SupportDroneWeaponData64>(),
			};

			return opponent;
		}

		public long GetVaultCurrencyPercentAmount(VaultCurrencyPercentRef vaultCureRef)
		{
			var vcPercAmount = GetInitEconomyBaseParameter(UpgradeType.base_parameter_vault_cap);
			// The percent is multiplied by the vault cap base parameter and the result is
			// truncated to a whole number.
			var tcVaultReward = (long)(vaultCureRef.percent * vcPercAmount);
			return tcVaultReward;
		}

		public long GetCurrencyAmountInRewardData(string currency, RewardData reward)
		{
			if (reward == null)
				return 0;

			return GetCurrencyAmountInList(currency, reward.currencies);
		}
		public long GetCurrencyAmountInReward(string currency, RewardRef reward)
		{
			if (reward == null)
				return 0;

			return GetCurrencyAmountInList(currency, reward.currencies);
		}
		public long GetCurrencyAmountInList(string currency, List<CurrencyAmount> currencies)
		{
			if (currencies == null || currencies.Count == 0)
				return 0;

			// Returns the first entry for the currency, or 0 when there is none.
			var currencyAmount = currencies.Find((c) => { return c.currencyId == currency; });
			return (currencyAmount != null ? currencyAmount.amount : 0);
		}

		public DuelData CreateWalledGardenDuelData(PVPWalledGardenBotRef botRef)
		{
			RewardRef winRewardRef = reference.Get<RewardRef>(botRef.reward_id_win);
			RewardRef loseRewardRef = reference.Get<RewardRef>(botRef.reward_id_lose);
			var vc = GetCurrencyRules().GetVaultCurrency();
			var tcVaultReward = GetCurrencyAmountInReward(vc, winRewardRef);
			// Victory points are mirrored, so the opponent's win and lose values are the player's
			// lose and win values. Only the player's win carries the vault reward.
			DuelData duelData = new DuelData
			{
				opponentRoomSetId = botRef.room_set_id,
				resultSelf = new DuelResultData
				{
					victoryPointsOnWin = winRewardRef.vp,
					victoryPointsOnLose = loseRewardRef.vp,
					tcVaultRewardWin = tcVaultReward,
				},
				resultOpponent = new DuelResultData
				{
					victoryPointsOnWin = loseRewardRef.vp,
					victoryPointsOnLose = winRewardRef.vp,
				}
			};

			return duelData;
		}

		public RewardData CreateRewardDataFromRewardRef(bool win, RewardRef reward)
		{
			RewardData rewardTypeData = new RewardData();
			rewardTypeData.Win = win;
			// Victory points and vault currency are counted only for a win with a non-null reward.
			// AP is computed in every case.
			rewardTypeData.VictoryPoints = reward != null && win ? reward.vp : 0;
			rewardTypeData.ThirdCurrencyVault = reward != null && win ? GetCurrencyAmountInReward(GetCurrencyRules().GetVaultCurrency(), reward) : 0;
			rewardTypeData.AP = GetAPEventReward(win);

			return rewardTypeData;
		}

		public DroneRef GetDroneForLevel(string droneId, int sentryGunLevel)
		{
			List<DroneRef> allDrones = reference.GetAll<DroneRef>();
			// Returns the first drone that has both the given link and the exact level, or null.
			DroneRef foundDrone = allDrones.Find((d) => { return d.drone_link == droneId && d.level == sentryGunLevel; });
			return foundDrone;
		}
		public CVAMissionRewardRef GetCVAOffer(bool win)
		{
			MissionRef activeMissionRef = reference.Find<MissionRef>(gameState.ActiveMissionID);
			// Returns null when there is no active mission, when the mission is a walled garden
			// bot, or when it blocks offers.
			if (activeMissionRef != null && !(activeMissionRef is Zenmetor.ContractKiller3.Model.PVPWalledGardenBotRef) && !(activeMissionRef.block_cva))
			{
				bool isShortRangeMap = activeMissionRef.GetMissionRoomSetType() == RoomWaveSetRef.RoomSetType.ShortRange;
				// The map mask is always bit 2, plus 8 for short-range maps or 4 otherwise. An
				// offer qualifies when its mapType shares any bit with the mask.
				var offers = GetAvailableMissionRewardOffers(win ? CVAMissionResultType.mission_all_complete : CVAMissionResultType.mission_fail_all,
				2 | (isShortRangeMap ? 8 : 4), activeMissionRef.mission_type.ToString());
				if (offers.Count > 0)
					return offers.First();
			}

			return null;
		}

		public CVAOfferRef GetCVAPVPOffer(bool win)
		{
			if (gameState.TutorialData.InProgress())
				return null;

			// With zero energy, an energy offer is tried first. If none is available, mission
			// offers are used as the fallback.
			if (gameState.PlayerData.EnergyBars == 0)
			{
				var energyOffers = GetAvailableEnergyOffers(gameState.isFullEngergyCVAViewed ? CVAEnergyEventType.energy_full : CVAEnergyEventType.energy_empty);
				if (energyOffers.Count > 0)
				{
					return energyOffers.First();
				}
			}

			BaseRoomSetRef opponentRoomSetId = reference.Get<BaseRoomSetRef>(gameState.ActiveDuelData.opponentRoomSetId);
			bool isShortRange = opponentRoomSetId.GetMissionRoomSetType() == Zenmetor.ContractKiller3.Model.RoomWaveSetRef.RoomSetType.ShortRange;
			// PvP uses its own mask bits: 16, plus 64 for short range or 32 otherwise.
			var missionOffers = GetAvailableMissionRewardOffers(win == true ? CVAMissionResultType.pvp_win : CVAMissionResultType.pvp_lose,
				16 | (isShortRange ? 64 : 32), MissionType.pvp.ToString());
			if (missionOffers.Count > 0)
				return missionOffers.First();

			return null;
		}

		public List<CVAEnergyRewardRef> GetAvailableEnergyOffers(CVAEnergyEventType energyEventType)
		{
			// Energy offers that match the event type are returned, minus any that currently have
			// a watchdog entry.
			List<CVAEnergyRewardRef> energyRewards = reference.GetAll<CVAEnergyRewardRef>();
			List<CVAEnergyRewardRef> allOffersForParameters = energyRewards.FindAll((of) => {
				return of.energyEventType == energyEventType && GetWatchdogItem(of.id) == null;
			});
			return allOffersForParameters;
		}

		public List<CVAMissionRewardRef> GetAvailableMissionRewardOffers(CVAMissionResultType missionResultType, int mapType, string missionType)
		{
			List<CVAMissionRewardRef> missionRewards = reference.GetAll<CVAMissionRewardRef>();
			List<CVAMissionRewardRef> allOffersForParameters = missionRewards.FindAll((of) => {
				return of.missionResult == missionResultType &&
				(((int)of.mapType & mapType)) != 0 &&
				GetWatchdogItem(of.id) == null;
			});
			return allOffersForParameters;
		}

		public List<CVAMissionDoubleRewardRef> GetAvailableMissionDoubleRewardOffers(CVAMissionResultType missionResultType, int mapType, string missionType)
		{
			List<CVAMissionDoubleRewardRef> missionRewards = reference.GetAll<CVAMissionDoubleRewardRef>();
			List<CVAMissionDoubleRewardRef> allOffersForParameters = missionRewards.FindAll((of) => {
				// An empty missionTypes value matches every mission. Otherwise the check is a
				// substring Contains on that string.
				return of.missionResult == missionResultType &&
				(((int)of.mapType & mapType)) != 0 &&
				(String.IsNullOrEmpty(of.missionTypes) || of.missionTypes.Contains(missionType)) &&
				GetWatchdogItem(of.id) == null;
			});
			return allOffersForParameters;
		}

		public string GetCVAOfferIdByAdcolonyZoneId(string zoneId)
		{
			var offersByZoneId = reference.GetAll<CVAOfferRef>().Find((of) => {
				// Each entry in adColonyZoneIds is a reference key, and it is resolved to a string
				// before the comparison. The method returns an empty string when no offer matches.
				return of.adColonyZoneIds.Any((s) => { return RefUtils.GetString(reference, s) == zoneId; });
			});
			return offersByZoneId == null ? String.Empty : offersByZoneId.id;
		}

		public long GetHCBonusesForVideoReward(long hc)
		{
			// The percent bonus is applied and the result truncated. Example: 100 at a 25 percent
			// bonus gives 125.
			return (long)(hc * (1d + gameState.videoRewardBonusPercent / 100d));
		}

		public virtual void GiveUpsightReward(string product, int quantity, DateTime now)
		{
			// A currency product is paid out with the video bonus applied, and a video offer is
			// handed to GetCVAOfferReward. Any other entity type gives nothing.
			EntityRef entityRef = reference.Get<EntityRef>(product);
			if (entityRef is CurrencyRef)
			{
				long numberHC = GetHCBonusesForVideoReward(quantity);
				AddCurrency(numberHC, (string)((CurrencyRef)entityRef).id, EventSource.CVA, true);
			}
			else if (entityRef is CVAOfferRef)
				GetCVAOfferReward(product, now);
		}

		public void GetCVAOfferReward(string offerId, DateTime now)
		{
			var entityRef = reference.Find<CVAOfferRef>(offerId);
			if (entityRef != null)
			{
				// The double reward type is checked before the general reward path. Its branch
				// pays the double reward for the last mission recorded in doubleRewardCVAMissions,
				// and does nothing when that list is empty.
				if (entityRef is CVAFreeItemsRef)
				{
					// offer of free item, find item and add it to inventory
					GiveFreeItemsReward(entityRef as CVAFreeItemsRef, now);
				}
				else if (!(entityRef is CVAMissionDoubleRewardRef))
				{
					RewardRef rewardRef = reference.Find<RewardRef>(entityRef.rewardItemId);
					if (rewardRef != null)
					{
						GiveReward(rewardRef, now, EventSource.CVA);
					}
				}
				else
				{
					if (gameState.doubleRewardCVAMissions.Count > 0)
					{
						GiveCVADoubleMissionReward(gameState.doubleRewardCVAMissions[gameState.doubleRewardCVAMissions.Count - 1]);
					}
				}
			}
		}
	}
}
