/*
 * Builds new-player GameState objects from named GameStateRef entries held in an IReference. Each
 * public creator picks a ref id and calls CreateFromRef. CreateFromRef first makes a baseline with
 * CreateEmpty, then fills inventory, missions, tutorial step, drone parts, player data and
 * subscription fields from the ref. The steps run in an order where later steps rely on the clears
 * done by earlier ones. GameStateVersion is shared static state that every created state copies,
 * and GameStateUtils holds the add-then-equip helpers used for weapons and body skins.
 */
using System;

using Zenmetor.ContractKiller3.Model;

using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Helper class holding set of predefined game states.
	/// Each state could be used as initial for a new player.
	/// </summary>
	public  static class GameStateFactory
	{
        /// <summary>
        /// CreateEmpty copies whatever this holds at that moment into state.version, so states get
        /// null if it was never assigned.
        /// </summary>
        public static string GameStateVersion;
		public static GameState CreateInitial(IReference reference)
		{
            // Clears the analytics VIP event name on this path only; the cheated tutorial creators
            // skip this step.
            Analytics.Calculator.SetVIPEventName(string.Empty);
			return CreateFromRef("initial", reference);
		}
		
		public static GameState CreateCheatedTutorial_BeforePVP(IReference reference)
		{
			return CreateFromRef("cheated_tutorial_before_PvP", reference);
		}
		
		public static GameState CreateCheatedTutorial_All(IReference reference)
		{
			return CreateFromRef("cheated_tutorial", reference);
		}
		
		private static GameState CreateFromRef(string refId, IReference reference)
		{
			// The ref found under refId supplies every value copied below.
			GameStateRef stateRef = reference.Get<GameStateRef>(refId);
			
			// The baseline comes first: it sets counters, default settings, the Start tutorial
			// step and a base room set, and the steps below then partly overwrite these.
			GameState state = CreateEmpty(reference);
			
			SetCurrencyFromRef(state, stateRef);
			SetBaseUnitSetFromRef(state, stateRef);
			SetConsumablesFromRef(state, stateRef);
			SetWeaponsFromRef(state, stateRef, reference);
			SetWeaponUpgradesFromRef(state, stateRef, reference);
			SetBodySkinsFromRef(state, stateRef, reference);
			
			SetCompletedMissions(state, stateRef, reference);
			// Runs after CreateEmpty and replaces its Start step with the ref's tutorial_step.
			SetTutorialStep(state, stateRef);
			
			// Must run after SetConsumablesFromRef, because that step calls ClearCountable and
			// drone parts are added as countable items; running this earlier would wipe them.
			AssignInitialDroneParts(state, reference);
			
			state.pvpWinPoints = 0;
			
			state.EliteModeTutorialState = EliteModeTutorialState.NotStarted;
			state.MDUTutorialState = MDUTutorialState.NotStarted;

            // Writes into the PlayerData instance already created by the GameState field
            // initializer.
            CreatePlayerDataFromRef(state.PlayerData, stateRef);

            CreateSubscriptionsData(state, reference);

			return state;
		}

        /// <summary>
        /// Gives subscriptions and skinsAddedBySubscriptions empty lists, since GameState leaves
        /// them null, and zeroes the subscription bonus counters.
        /// </summary>
        private static void CreateSubscriptionsData(GameState state, IReference reference)
        {
            state.subscriptions = new List<SubscriptionState>();
            state.videoRewardBonusPercent = 0;
            state.maxEnergyBonus = 0;
            state.instantUpgrades = 0;
            state.endlessMode = 0;
            state.endlessFFW = 0;
            state.skinsAddedBySubscriptions = new List<string>();
        }

        /// <summary>
        /// All timestamps come from a single UtcNow read, so they are equal. Progress values such
        /// as xp, level, energy and supply come from the ref, while win and loss counters and event
        /// names start at zero or empty.
        /// </summary>
        static void CreatePlayerDataFromRef(PlayerData playerData, GameStateRef stateRef)
	    {
			DateTime now = DateTime.UtcNow;
			playerData.LastTimeOfCollectSupply = now;
			playerData.LastLeaderboardSync = now;
            playerData.LastEnergyWaistOrRestore = now;
            playerData.baseAttackedMaxTimeOfFinish = now;
            playerData.pvpUnBlockTime = now;
			playerData.IAPsPurchased = 0;
			playerData.RealMoneySpent = 0.0f;
			playerData.Experience = stateRef.xp;
			playerData.Level = stateRef.level;
			playerData.LevelPercent = stateRef.level_percent;
			playerData.EnergyBars = stateRef.pvp_energy;
			playerData.SupplyCountNew = stateRef.supply_count;
			playerData.Wins = 0;
			playerData.Loses = 0;
			playerData.CurrentEventName = string.Empty;
			playerData.CurrentBracketEventName = string.Empty;
			playerData.CurrentBracketEventBracketName = string.Empty;
			playerData.LastFinishedEventName = string.Empty;
			playerData.LastMissionCompleted = string.Empty;
			playerData.APInLastFinishedEvent = 0;
			playerData.ChallengesTodayCount = 0;
		}
		
		static void SetBaseUnitSetFromRef(GameState state, GameStateRef stateRef)
		{
			state.Inventory.SetAndEquipBaseUnitSet(stateRef.base_unit_set);
		}
		
		/// <summary>
		/// Clears first, so a ref with null currencies leaves the player with no currency rather
		/// than keeping earlier values.
		/// </summary>
		static void SetCurrencyFromRef(GameState state, GameStateRef stateRef)
		{
			state.Inventory.ClearCurrency();
			
			if(stateRef.currencies == null) 
                return;
			
			state.Inventory.FillCurrencies(stateRef.currencies.ToArray());
		}
		
		static void SetConsumablesFromRef(GameState state, GameStateRef stateRef)
		{
			// Clears countables, then adds each consumable id from the ref with the count returned
			// by GetConsumableCount for that id.
			state.Inventory.ClearCountable();
			
			foreach(var consumableId in stateRef.GetConsumables())
			{
				state.Inventory.AddCountableItem(consumableId, stateRef.GetConsumableCount(consumableId));
			}
		}
		
		static void SetWeaponsFromRef(GameState state, GameStateRef stateRef, IReference reference)
		{
			state.Inventory.ClearWeapons();
			
			// Weapons are added and equipped one by one in the order the ref returns them.
			foreach(var weapon in stateRef.GetWeapons())
			{
                GameStateUtils.AddAndEquipWeapon(reference, state.Inventory, weapon);
            }
		}
		
		static void SetBodySkinsFromRef(GameState state, GameStateRef stateRef, IReference reference)
		{
			state.Inventory.ClearBodySkins();
			
			foreach(var skin in stateRef.GetBodySkins())
			{
                GameStateUtils.AddAndEquipBodySkin(reference, state.Inventory, skin);
            }
		}
		
		static void SetWeaponUpgradesFromRef(GameState state, GameStateRef stateRef, IReference reference)
		{
			state.Inventory.ClearWeaponUpgrades();
			
			// Each key is passed as the first ChangeUpgrade argument, and each upgrade id is
			// resolved to its WeaponUpgradeRef to read parameter_id for the second. Example: key k
			// mapped to [u1, u2] calls ChangeUpgrade(k, parameter of u1, u1), then
			// ChangeUpgrade(k, parameter of u2, u2).
			foreach(KeyValuePair<string, List<string>> pair in stateRef.GetWeaponUpgrades())
            {
                foreach (var upgradeId in pair.Value)
                {
                    WeaponUpgradeRef upgradeRef = reference.Get<WeaponUpgradeRef>(upgradeId);
                    state.Inventory.ChangeUpgrade(pair.Key, upgradeRef.parameter_id, upgradeId);
                }
            }
		}
		
		static void SetCompletedMissions(GameState state, GameStateRef stateRef, IReference reference)
		{
			state.PlayerData.CompletedMissions.Clear();
            state.PlayerData.CompletedRepeatableMissions.Clear();

            foreach (var mission in stateRef.GetCompletedMissions())
            {
                MissionRef mRef = reference.Get<MissionRef>(mission);

                // reset_timer picks the collection. Above 0, the mission is repeatable and is
                // stored with DateTime.MinValue as its completion time. At 0 or below, it goes to
                // the one-time completed list.
                if(mRef.reset_timer > 0)
                {
                    state.PlayerData.CompletedRepeatableMissions.Add(mission, DateTime.MinValue);
                }
                else
                {
                    state.PlayerData.CompletedMissions.Add(mission);
                }
            }
		}
		
		static void SetTutorialStep(GameState state, GameStateRef stateRef)
		{
			// Enum.Parse is case-sensitive here. It throws ArgumentException if tutorial_step
			// names no TutorialData.Step member, and ArgumentNullException if it is null.
			state.TutorialData.SetCurrentStep((TutorialData.Step)Enum.Parse(typeof(TutorialData.Step), stateRef.tutorial_step));
		}
		
		static GameState CreateEmpty(IReference reference)
		{
			// The field initializers run first; the lines below then replace TutorialData,
			// gameSettingsData and doubleRewardCVAMissions with fresh objects.
			var state = new GameState();
            state.version = GameStateVersion;
            state.AP = 0;
			state.consecutiveWins = 0;
			state.consecutivePvpFinds = 0;
			state.pvpWinPoints = 0;
			state.boostsActive = 0;
			state.purchasedInvasionCount = 0;
			state.freeInvasionWaitingIndex = 0;
			state.pvpDuringInvasionCount = 0;
			state.nextInvasionWillBeFree = false;
            state.contributedToday = 0;
            state.dailyLimitResetsCount = 0;
            state.lastContributionTime = DateTime.MinValue;
            state.contribExp = 0;
            state.nickname = "trololo";
			
			state.TutorialData = CreateInitialTutorialData();
            // This runs the settings object's first NotificationsEnabled assignment, which pushes
            // false to the notification wrapper at this point.
            state.gameSettingsData = CreateInitialGameSettingsData();
            state.RatedOrDenied = false;
            state.isFullEngergyCVAViewed = false;
            state.doubleRewardCVAMissions = new List<string>();

			// The inventory is cleared before the base room set is assigned, so the room set
			// survives.
			state.Inventory.Clear();
			state.Inventory.SetBaseRoomSet(GetStartRoomSetId(reference));
            state.IsDuelAllIn = false;
            state.DroneTutorialCompleted = false;
            state.SubsStartHcAddTime = null;
            state.PushNotificationsPrized = false;

            state.endlessModeFloorFromLastCheckpoint = 0;
            state.endlessModeScoreFromLastCheckpoint = 0;

            state.lastClanLeaveTime = DateTime.MinValue;
			return  state;
		}



        public static void AssignInitialDroneParts(GameState state, IReference reference)
        {
            // The string stored under initial_drone_parts is parsed into ingredients. A null parse
            // result adds nothing; otherwise each ingredient adds its amount of craftPartId as a
            // countable item.
            var parts_ids = reference.GetString("initial_drone_parts");

            var parts = parts_ids.ReadAll<CraftRecipeRef.Ingredient>();
            if (parts != null)
            {
                foreach (var part in parts)
                {
                    state.Inventory.AddCountableItem(part.craftPartId, part.amount);
                }
            }
        }

		private static TutorialData CreateInitialTutorialData()
		{
			var data = new TutorialData();
			// CreateFromRef later replaces this Start step with the ref's step.
			data.SetCurrentStep(TutorialData.Step.Start);
			
			return data;
		}

        private static GameSettingsData CreateInitialGameSettingsData()
        {
            return new GameSettingsData() { MusicEnabled = true, SoundsEnabled = true, SensivityLevel = 1, NotificationsEnabled = false, BraggingEnabled = true };
        }
		
		private static string GetStartRoomSetId(IReference reference)
		{
			// Passes a newly constructed UpgradesData to choose the starting base room set.
			return reference.GetRandomBaseRoomSetId(new UpgradesData());
		}
	}

    public static class GameStateUtils
    {
        /// <summary>
        /// Adds before equipping, so the id is already in the inventory when EquipWeapon runs.
        /// </summary>
        public static void AddAndEquipWeapon(IReference reference, InventoryData inventory, string weaponId)
        {
            PlayerWeaponRef weaponRef = reference.Find<PlayerWeaponRef>(weaponId);

            inventory.AddWeapon(weaponId);
            inventory.EquipWeapon(weaponId);
        }

        public static void AddAndEquipBodySkin(IReference reference, InventoryData inventory, string skinId)
        {
            PlayerBodySkinRef skinRef = reference.Find<PlayerBodySkinRef>(skinId);

            inventory.AddBodySkin(skinId);
            inventory.EquipBodySkin(skinId);
        }
    }
}
