/*
 * Handles the player's currency, weapons, energy and shield items, supply generation, PvP event
 * rewards, boosts, VIP daily rewards and subscriptions by reading and writing the shared gameState
 * and looking up definitions in reference. Gains go through AddCurrency, which first caps the
 * vault currency, then updates the balance, notifies _callbackReceiver and optionally reports
 * analytics. Spending runs through a chain of ConsumeCurrency overloads that fill in defaults and
 * end in the virtual overload, which either uses a mystery box free-spin item or subtracts from
 * the currency rules. When conversion is requested, any shortfall is first paid in the default
 * conversion currency. Supply builds up over time in PlayerData.SupplyCountNew and is measured
 * from PlayerData.LastTimeOfCollectSupply, which is moved back so that partial progress toward the
 * next point is kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public partial class PlayRules : IItemVendor
    {
        /// <summary>
        /// Only stores the new name; charging the price and setting nicknameChanged are done
        /// separately by ConsumeResourceForChangeNickname.
        /// </summary>
        public void ChangeNickname(string nickname)
        {
            gameState.nickname = nickname;
        }

        public void ConsumeResourceForChangeNickname()
        {
            var price = GetChangeNicknamePrice();
            // No conversion is requested, so the whole price comes from the nickname currency. No
            // store item is passed, so no sink analytics are sent for this spend.
            ConsumeCurrency(GetCurrencyRules().GetChangeNicknameCurrency(), price, false);
            gameState.nicknameChanged = true;
        }

        #region Tutorial

        public void SetTutorialStep(TutorialData.Step tutorialStep)
        {
            PlayRulesTutorial.SetStep(this, tutorialStep);
        }
        #endregion //TUTORIAL

        #region VIP Events

        public VIPEventRef RefreshAndGetCurrentVIPEvent()
        {
            // The event state is refreshed before it is read, so the returned event reflects the
            // current state rather than the last stored one.
            PlayRulesVIPEvent.RefreshVIPEvent(this);
            return PlayRulesVIPEvent.GetCurrentVIPEvent(this);
        }

        public void GiveVIPEventReward(string rewardId)
        {
            var reward = reference.Find<VIPEventRewardRef>(rewardId);
            PlayRulesVIPEvent.GiveReward(this, reward);
        }

        #endregion //VIP Events

        #region Push Notifications

        /// <summary>
        /// Once the prize has been granted, this returns 0. Before that, it returns the reference
        /// value "push_notifications_prize", which also falls back to 0 when the value is absent.
        /// </summary>
        public int GetPushNotificationPrize()
        {
            var res = 0;
            if (!gameState.PushNotificationsPrized)
            {
               res = RefUtils.GetIntOrDefault(reference, "push_notifications_prize", 0);
            }
            return res;
        }

        public virtual void OnPushNotificationsButtonPressed(long currencyAmount)
        {
            // The flag is set before the currency is added, so GetPushNotificationPrize returns 0
            // from now on. The amount is whatever the caller passes; it is not re-read from
            // reference here.
            gameState.PushNotificationsPrized = true;

            AddCurrency(currencyAmount, GetCurrencyRules().GetPushNotificationCurrency(),
                EventSource.PushNot, true);
        }

        #endregion //Push Notifications  

        #region Rate and Deny

        public void OnRatedOrDeniedButtonPressed()
        {
            gameState.RatedOrDenied = true;
        }

        #endregion //Rate and Deny

		#region PVP 

		public void ProcessFindingOpponent(string botId)
		{
			// The consecutive-find counter only grows while the tutorial says PvP is not free. The
			// bot id is stored in either case.
			if (!gameState.TutorialData.PVPIsFree())
			{
				gameState.consecutivePvpFinds++;
			}
			gameState.PvPBot = botId;
		}

		/// <summary>
		/// Returns how much of amountToAdd fits under the vault cap for the current base tier.
		/// Example: with a cap of 1000 and 900 already held, adding 300 predicts 1200, so only 100
		/// is returned. Amounts that fit are returned unchanged.
		/// </summary>
		public long GetCappedVaultAmount(long amountToAdd)
		{
			string vaultCurrencyId = GetCurrencyRules().GetVaultCurrency();
			long vaultCap = (long)GetInitEconomyBaseParameter(UpgradeType.base_parameter_vault_cap);
			long currencyCurrentAmount = GetCurrencyRules().GetCurrencyAmount(vaultCurrencyId);

			long predictedAfterAmount = currencyCurrentAmount + amountToAdd;
			// A sum that overflows long wraps to a negative value; setting it to long.MaxValue
			// makes it count as over the cap.
			if (predictedAfterAmount < 0)
			{
				predictedAfterAmount = long.MaxValue;
			}

			if (predictedAfterAmount > vaultCap)
			{
				// If the balance is already at or above the cap, this is zero or negative, and
				// AddCurrency then drops the gain entirely.
				return vaultCap - currencyCurrentAmount;
			}

			return amountToAdd;
		}

		public void AddCurrencyFromReward(RewardData reward, EventSource source, bool withAnalytic)
		{
			// A reward with no currency list adds nothing. Otherwise each entry goes through
			// AddCurrency on its own, so the vault cap is applied per entry.
			if (null == reward.currencies)
			{
				return;
			}

			for (int j = 0; j < reward.currencies.Count; j++)
			{
				CurrencyAmount amountInRef = reward.currencies[j];
				AddCurrency(amountInRef.amount, amountInRef.currencyId, source, withAnalytic);
			}
		}

		public void AddCurrency(long amount, string currency, EventSource source, bool withAnalytic = true)
		{
			// Forwards with no source override, so analytics use the plain event source.
			AddCurrency(amount, currency, source, withAnalytic, null);
		}

		public void AddCurrency(long amount, string currency, EventSource source, bool withAnalytic, string sourceOverride)
		{
			// The vault currency is capped before anything else, so both the balance and the
			// analytics see the capped amount.
			if (currency == GetCurrencyRules().GetVaultCurrency())
				{
					amount = GetCappedVaultAmount(amount);
				}

				// Zero, negative or fully capped gains return here with no balance change, no
				// callback and no analytics.
				if (amount <= 0)
					return;

				var newAmount = GetCurrencyRules().AddCurrency(currency, amount);

				// The callback receives the new total returned by the currency rules, not the
				// amount added.
				_callbackReceiver.OnCurrencyAmountChanged(currency, newAmount);

				if (amount > 0)
				{
					if (withAnalytic)
					{
                        Env.gameAnalytics.ECO__CURRENCY_ACQUIRED(amount, currency, source, null, sourceOverride);
					}
				}
        }

        public void ConsumeCurrency(string currency, long amount, bool withConversion = false)
        {
            // Spends with no store item and EventSource.None, so only the balance change and
            // callback happen; no sink analytics are sent.
            ConsumeCurrency(currency, amount, withConversion, EventSource.None);
        }

        public void ConsumeCurrency(StoreItemRef item, string currency, long amount, bool withConversion, TierCoefficientsRef coeffs, EntityRef purchaisedItem = null, EntityRef mainItem = null)
        {
            // Same as the full overload, with EventSource.None as the event source.
            ConsumeCurrency(item, currency, amount, withConversion, coeffs, purchaisedItem, mainItem, EventSource.None);
        }

        public void ConsumeCurrency(string currency, long amount, bool withConversion, EventSource eventSource)
        {
            // The tier 1 coefficients are used only if conversion is requested. No store item is
            // passed, so the final spend emits no item sink.
            TierCoefficientsRef coeffs = GetCoeffsByTier(1f);
            ConsumeCurrency(null, currency, amount, withConversion, coeffs, null, null, eventSource);
        }

        public void ConsumeCurrency(StoreItemRef item, string currency, long amount, bool withConversion, TierCoefficientsRef coeffs, EntityRef purchaisedItem, EntityRef mainItem, EventSource eventSource)
        {
            // With conversion, the shortfall in the target currency is priced in the default
            // conversion currency using coeffs and charged there. Only the rest of the price is
            // taken from the target currency. Example: if the price is 100 and GetLackOfCurrency
            // reports 30, the converted value of 30 is taken from the conversion currency and 70
            // from the target.
            if (withConversion)
            {
                string conversionCurrency = GetCurrencyRules().GetDefaultConversionCurrency();
                long lackOfSoft = GetLackOfCurrency(currency, amount);
                long lackOfConversionSC = GetConvertedValue(currency, coeffs, conversionCurrency, lackOfSoft);

                // This call carries no store item, so it sends no sink analytics itself. The
                // conversion sink is reported explicitly on the next line, with a reason that
                // depends on whether the target currency is the SC currency.
                ConsumeCurrency(null, conversionCurrency, lackOfConversionSC, null, null, EventSource.None);
                Env.gameAnalytics.ECO__CURRENCY_SINK(lackOfConversionSC, conversionCurrency,
                    currency == GetCurrencyRules().GetSCCurrency().id ? Analytics.SINK_REASON.SC_CONVERSION : Analytics.SINK_REASON.TC_CONVERSION, item);
                // The shortfall is recorded in analytics as acquired through conversion, but it is
                // never added to the balance. Only the remainder below is charged, so the two
                // consume calls together settle the price.
                Env.gameAnalytics.ECO__CURRENCY_ACQUIRED(lackOfSoft, currency, EventSource.Conversion, item);

                // If the shortfall covers the whole price, the remainder is zero and the virtual
                // overload returns without changing anything.
                ConsumeCurrency(null, currency, amount - lackOfSoft);
                // When an item is given, the sink for the full price is reported once here. The
                // inner consume calls pass a null item, so they report no sink themselves.
                if (item != null)
                {
                    Env.gameAnalytics.ECO__CURRENCY_SINK(amount, currency, item, purchaisedItem, mainItem, eventSource);
                }
            }
            else
            {
                ConsumeCurrency(item, currency, amount, purchaisedItem, mainItem, eventSource);
            }
        }


        /// <summary>
        /// This is the single point where a balance actually drops. The other overloads end here,
        /// and subclasses may override it.
        /// </summary>
        public virtual void ConsumeCurrency(StoreItemRef sItem, string currency, long amount, 
            EntityRef purchaisedItem = null, EntityRef mainItem = null, EventSource eventSource = EventSource.None)
        {
            // Zero or negative amounts do nothing: no balance change, no callback and no
            // analytics.
            if (amount <= 0)
            {
                return;
            }

            var mbRef = sItem as MysteryBoxRef;
            // Paying for a mystery box in the item currency spends the box's free-spin countable
            // item from inventory instead of a currency balance. Analytics record it under the
            // free mystery box currency, and no balance callback is fired.
            if (mbRef != null && (InternedString)currency == GetCurrencyRules().GetItemCurrency().id)
            {
                gameState.Inventory.ConsumeItem(mbRef.GetFreeSpinCountableRef().id, amount);
				Env.gameAnalytics.ECO__CURRENCY_SINK(amount, GetCurrencyRules().GetFreeMysteryBoxCurrency(), sItem, purchaisedItem, mainItem, eventSource);
			}
			else
			{
				var newAmount = GetCurrencyRules().ConsumeCurrency(currency, amount);

				// Spending the VIP event currency also advances the VIP event by the amount spent,
				// before listeners are told about the new balance.
				if (currency == GetCurrencyRules().GetVIPEventCurrency())
				{
					PlayRulesVIPEvent.UpdateVIPEventState(this, amount);
				}

				_callbackReceiver.OnCurrencyAmountChanged(currency, newAmount);

				// Sink analytics are sent only when a store item is given.
				if (sItem != null)
				{
                    Env.gameAnalytics.ECO__CURRENCY_SINK(amount, currency, sItem, purchaisedItem, mainItem, eventSource);
				}
			}


        }

        #endregion

        #region Consumable items
        public bool CanConsumeItem(CountableItemType type)
        {
            // True when at least one item of the type is owned.
            return GetAmount(type) > 0;
        }

        public void ConsumeEnergyItem(CountableItemType type)
        {
            // The item count is not checked here; CanConsumeItem answers that. One item is
            // removed, and its EnergyRef, found under the same id, says how much energy it
            // restores.
            gameState.Inventory.ConsumeItem(CountableItem.id(type), 1);
            var restoredEnergy = reference.Get<EnergyRef>(CountableItem.id(type)).restored_energy_count;

            // A restore count of zero or less means a full refill. Otherwise bars are added and
            // clamped. Example: with a maximum of 10, 8 bars plus 5 restored gives 13, which is
            // set back to 10.
            if (restoredEnergy <= 0)
            {
                // set energy to max
                SetEnergyToMax();
            }
            else
            {
                // add restored energy
                gameState.PlayerData.EnergyBars += restoredEnergy;
                if (gameState.PlayerData.EnergyBars > GetMaxEnergy())
                {
                    // set energy to max
                    SetEnergyToMax();
                }
            }
        }

        void SetEnergyToMax()
        {
            gameState.PlayerData.EnergyBars = GetMaxEnergy();
        }

        void ClearEnergy(DateTime now)
        {
            // Sets bars to 0 and stamps the given time as the last waste-or-restore time, so both
            // fields change together.
            UpdateEnergyParams(0, now);
        }

        void RemoveAllUpgrades()
        {
            // The loop walks backwards so that RemoveAt does not shift items that have not been
            // visited yet. Only watchdog entries whose reference is an UpgradeRef are removed, and
            // then the inventory's upgrades are cleared too.
            for (int i = gameState.WatchdogItems.Count - 1; i >= 0; i--)
            {
                WatchdogItem wItem = gameState.WatchdogItems[i];
                EntityRef entityRef = reference.Find<EntityRef>(wItem.Id);
                if (entityRef is UpgradeRef)
                {
                    gameState.WatchdogItems.RemoveAt(i);
                }
            }
            gameState.Inventory.ClearUpgrades();
        }

        void RemoveAllShields(DateTime curTime)
        {
            // The loop walks backwards for the same reason as in RemoveAllUpgrades, and only
            // shield entries are removed.
            for (int i = gameState.WatchdogItems.Count - 1; i >= 0; i--)
            {
                WatchdogItem wItem = gameState.WatchdogItems[i];
                EntityRef entityRef = reference.Find<EntityRef>(wItem.Id);
                if (entityRef is ShieldRef)
                {
                    gameState.WatchdogItems.RemoveAt(i);
                    // A shield expiring at or after the unblock time is what is holding the PvP
                    // block. When it is removed, the unblock time is pulled back to the end of the
                    // running base attack if that is still ahead, or to curTime otherwise. Shields
                    // that expire earlier leave the unblock time alone.
                    if (wItem.ExpirationTime >= gameState.PlayerData.pvpUnBlockTime)
                    {
                        if (curTime < gameState.PlayerData.baseAttackedMaxTimeOfFinish)
                        {
                            gameState.PlayerData.pvpUnBlockTime = gameState.PlayerData.baseAttackedMaxTimeOfFinish;
                        }
                        else
                        {
                            gameState.PlayerData.pvpUnBlockTime = curTime;
                        }
                    }
                }
            }
        }

        void AddShield(ShieldRef shield, DateTime startTime)
        {
            // Duration is in seconds. The unblock time is only ever pushed later, never earlier,
            // so a short shield does not cut a longer block. The watchdog entry records the same
            // expiration.
            var expirationTime = startTime.AddSeconds(shield.duration);
            if (gameState.PlayerData.pvpUnBlockTime < expirationTime)
            {
                gameState.PlayerData.pvpUnBlockTime = expirationTime;
            }
            AddWatchdogItem(shield.id, expirationTime);
        }
        #endregion //Consumable items

        #region Weapons
        public PlayerWeaponRef GetEquippedWeaponByType(WeaponType weaponType)
        {
            // Checks against the weapon ids currently equipped in inventory.
            return GetEquippedWeaponByType(weaponType, gameState.Inventory.GetEquippedWeaponIds());
        }

        public PlayerWeaponRef GetWeaponWithMaxPowerByType(WeaponType wType)
        {
            // Because the maximum starts at 0, a weapon with power 0 or less is never picked, and
            // null is returned if every weapon has such power. On equal power, the first weapon in
            // the list is kept.
            long maxPower = 0;
            PlayerWeaponRef heighestPowerWeapon = null;

            var weapons = reference.GetListWeaponsOfType(gameState.Inventory, wType);
            foreach (var weapon in weapons)
            {
                long currentWeaponPower = InventoryUtils.GetPower<PlayerWeaponRef>(reference, weapon, gameState.Inventory);
                if (currentWeaponPower > maxPower)
                {
                    maxPower = currentWeaponPower;
                    heighestPowerWeapon = weapon;
                }
            }

            return heighestPowerWeapon;
        }

        public PlayerWeaponRef GetEquippedWeaponByType(WeaponType weaponType, IEnumerable<string> equippedWeaponIds)
        {
            // Returns the first equipped weapon whose type matches, in the order of the given ids,
            // or null when none matches.
            foreach (string id in equippedWeaponIds)
            {
                var weaponRef = reference.Find<PlayerWeaponRef>(id);
                if (weaponRef.Get_type() == weaponType)
                {
                    return weaponRef;
                }
            }
            return null;
        }

        public long GetPriceOfUpgradeAll(PlayerWeaponRef weapon, int tier)
        {
            WeaponUpgradeRef weaponTierUpgradeAll = InventoryUtils.GetWeaponTierUpgradeAll(weapon, tier);
            // -1 signals that this tier has no upgrade-all entry for the weapon; it is not a
            // price.
            if (weaponTierUpgradeAll == null)
            {
                return -1;
            }
            StoreItemRef upgradeAllItem = GetStoreItemForWeaponUpgrade(weapon, weaponTierUpgradeAll);
            string upgradeAllCurrency = upgradeAllItem.GetMainPriceCurrency();
            long upgradeAllPrice = GetPrice(upgradeAllItem, upgradeAllCurrency);

            // The upgrade-all price is reduced by parameter_value times the summed prices of the
            // owned weapon upgrades of the same tier, all in the upgrade-all item's main currency.
            double paramBonus = weaponTierUpgradeAll.parameter_value;

            UpgradesData upgrades = gameState.Inventory.GetUpgrades(weapon.id);
            List<UpgradeRef> upgradesRef = reference.GetUpgradesRef<UpgradeRef>(upgrades);

            long existingUpgradesPrice = 0;

            foreach (var upgrade in upgradesRef)
            {
                // Owned upgrades from other tiers do not reduce this tier's price.
                if (upgrade.tier != tier) continue;
                // Each owned upgrade is priced on its own. Owned parents are also in the list, so
                // every owned upgrade is counted once.
                var ownedWeaponUpgrade = upgrade as WeaponUpgradeRef;
                if (ownedWeaponUpgrade == null) continue;
                existingUpgradesPrice += GetPrice(GetStoreItemForWeaponUpgrade(weapon, ownedWeaponUpgrade), upgradeAllCurrency);
            }

            // Adding 0.5 before truncating rounds a non-negative discount to the nearest unit.
            // Example: at price 1000, with owned upgrades worth 200 and 300 and a bonus of 0.8,
            // the discount is 400 and 600 is returned.
            return upgradeAllPrice - (long)(paramBonus * existingUpgradesPrice + 0.5);
        }

        /// <summary>
        /// Calculates price for upgrade including parent upgrades
        /// </summary>
        /// <param name="currency">Currency, in which we calculate</param>
        private long GetFullPriceForWeaponUpgrade(PlayerWeaponRef weapon, string currency, TreeNodeRef upgrade, UpgradeType utype, int tier)
        {
            // Anything that is not a weapon upgrade for the same parameter and tier counts as 0.
            // This also ends the recursion at parents that do not match.
            var weaponUpgradeRef = upgrade as WeaponUpgradeRef;
            if (weaponUpgradeRef == null || weaponUpgradeRef.parameter_id != utype || weaponUpgradeRef.tier != tier)
            {
                return 0;
            }

            var result = GetStoreItemForWeaponUpgrade(weapon, weaponUpgradeRef);
            var upgradePrice = GetPrice(result, currency);

            if (upgrade.Parents == null || upgrade.Parents.Count == 0)
            {
                return upgradePrice;
            }
            else
            {
                // Each parent adds its own full price, recursively. Example: an upgrade costing
                // 100 with one matching parent costing 50 and no grandparents gives 150.
                return upgrade.Parents.Aggregate(upgradePrice, (seed, tnr) => seed + GetFullPriceForWeaponUpgrade(weapon, currency, tnr, utype, tier));
            }
        }

        public List<PlayerWeaponRef> GetWeaponItems()
        {
            List<PlayerWeaponRef> list = new List<PlayerWeaponRef>();
            // Weapons are listed in the inventory's order. An owned id missing from the reference
            // dictionary leaves value as null, so a null entry is added and the list length always
            // equals the owned count.
            Dictionary<InternedString, EntityRef> refDict = reference.GetRefDict<PlayerWeaponRef>();
            List<string> allWeapons = gameState.Inventory.GetAllWeapons();
            for (int i = 0; i < allWeapons.Count; i++)
            {
                string key = allWeapons[i];
                EntityRef value = null;
                refDict.TryGetValue(key, out value);
                list.Add((PlayerWeaponRef)value);
            }
            return list;
        }

        #endregion Weapons

        void UpdateEnergyParams(int energyBars, DateTime lastEnergyWaistOrRestore)
        {
            // Energy bars and the last waste-or-restore time are always written together through
            // here.
            gameState.PlayerData.EnergyBars = energyBars;
            gameState.PlayerData.LastEnergyWaistOrRestore = lastEnergyWaistOrRestore;
        }

		public double GetCollectableSupplyCount(DateTime currentTime)
		{
			// Reading the available supply also updates the stored supply and the collect time
			// when enough time has passed.
			double simpleCount = GetAvailableSupply(currentTime);
			double vaultSpaceRemained = GetInitEconomyBaseParameter(UpgradeType.base_parameter_vault_cap) - GetCurrencyRules().GetCurrencyAmount(GetCurrencyRules().GetVaultCurrency());
			// Collectable supply is limited by the room left in the vault. Example: with a cap of
			// 1000, 950 held and 120 supply available, 50 is returned. Less than one unit of room
			// returns 0.
			if (vaultSpaceRemained < 1)
			{
				return 0;
			}
			return Math.Min(vaultSpaceRemained, simpleCount);
		}

        public double GetSupplyCap()
        {
            return GetInitEconomyBaseParameter(UpgradeType.base_parameter_supply_cap);
        }

		/// <summary>
		/// Calculates supply generation speed per millisec
		/// </summary>
		/// <returns></returns>
		public double GetSupplyGenerationSpeed()
		{
            // 3,600,000 is the number of milliseconds in an hour, so the hourly rate becomes a
            // per-millisecond rate. Example: 360 per hour becomes 0.0001 per ms.
            return GetInitEconomyBaseParameter(UpgradeType.base_parameter_tc_generation_per_hour) / 3600000;
		}

        /// <summary>
        /// Calculates available supply count by current time and specified generation speed and specified cap
        /// In fact it takes gameState.PlayerData.supplyCount variable and adds to it generated with specified parameters supply 
        /// generated from last calculation time until now function call
        /// </summary>
        /// <param name="current"></param>
        /// <param name="generationSpeed">Generation speed of supply per milliseconds</param>
        /// <param name="supplyCap">Maximum avilable supply quantity</param>
        /// <returns></returns>
        public double GetAvailableSupply(DateTime current, double generationSpeed, double supplyCap)
        {
            // Elapsed milliseconds are truncated to a whole number before use.
            long timeDiff = (long)(current - gameState.PlayerData.LastTimeOfCollectSupply).TotalMilliseconds;

            // Elapsed time worth one point or less leaves the state untouched, so the next call
            // still measures from the same collect time.
            if (timeDiff * generationSpeed <= 1)
                return gameState.PlayerData.SupplyCountNew; //not enough time passed to generate at least 1 point

            // Only whole points are added; the fraction is kept by moving the collect time below.
            double supplyCount = gameState.PlayerData.SupplyCountNew + Math.Floor(timeDiff * generationSpeed);
            // The stored count is clamped to the cap, so a count already above the cap is lowered
            // here.
            gameState.PlayerData.SupplyCountNew = Math.Min(supplyCount, supplyCap);
            // Keeps the fractional leftover of a partial generation period by moving the collect
            // time back by the remainder. Example: at 0.001 per ms one point takes 1000 ms; after
            // 2500 ms, 2 is added and the time is set 500 ms before now.
            gameState.PlayerData.LastTimeOfCollectSupply = current.AddMilliseconds(Math.Round(-(timeDiff % (1 / generationSpeed))));

            return gameState.PlayerData.SupplyCountNew;
        }

        /// <summary>
        /// Calculates available supply count by current time with the current generation speed and cap
        /// In fact it takes gameState.PlayerData.supplyCount variable and adds to it generated with specified parameters supply 
        /// generated from last calculation time until now function call
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        public double GetAvailableSupply(DateTime current)
        {
            long timeDiff = (long)(current - gameState.PlayerData.LastTimeOfCollectSupply).TotalMilliseconds;
            // The same threshold is checked before calling the worker, which reads the speed and
            // cap from the current base parameters. Below the threshold, the stored count is
            // returned unchanged.
            double generationSpeed = GetSupplyGenerationSpeed();
            if (timeDiff * generationSpeed > 1)
            {
                GetAvailableSupply(current, generationSpeed, GetSupplyCap());
            }
            return gameState.PlayerData.SupplyCountNew;
        }



		#region Steal from vault calculations
		private float GetStolenPercentVault()
		{
			// The steal share comes from the BaseInfoRef row whose tier matches the player's
			// current base tier, worked out from the base upgrades.
			int tier = reference.GetBaseTier(gameState.Inventory.GetBaseUpgrades());
			BaseInfoRef bInfo = reference.GetAll<BaseInfoRef>().Find(b => b.tier == tier);
			return bInfo.steal_from_vault;
		}

		private float GetStolenPercentSupply()
		{
			// Same lookup as GetStolenPercentVault, but it reads the share stolen from supply.
			int tier = reference.GetBaseTier(gameState.Inventory.GetBaseUpgrades());
			BaseInfoRef bInfo = reference.GetAll<BaseInfoRef>().Find(b => b.tier == tier);
			return bInfo.steal_from_supply;
		}

        public double GetInitEconomyBaseParameter(UpgradeType paramType)
        {
            UpgradesData upgrades = gameState.Inventory.GetBaseUpgrades();
            // Economy parameters depend on both the base tier and the base upgrades themselves.
            return reference.GetEconomyBaseParameter(paramType, reference.GetBaseTier(upgrades), upgrades);
        }

		#endregion//Steal from vault culculations

        public void EquipWeapon(string id)
        {
            // Only one weapon per type is equipped at a time. A weapon of the same type is
            // unequipped first, then the new one is equipped and OnEquipItem fires.
            if (gameState.Inventory.CanWeaponBeEquipped(id))
            {
                PlayerWeaponRef weaponRef = reference.Find<PlayerWeaponRef>(id);
                // Total attack power is measured before any change, so the later comparison covers
                // the unequip and the equip together.
                long currentPower = InventoryUtils.GetWeaponAttackPower(reference, gameState.Inventory);
                WeaponType newWeaponType = weaponRef.Get_type();
                // Unequip weapon if it has the same type
                WeaponRef unequipWeaponRef = GetEquippedWeaponByType(newWeaponType);
                // Null means no weapon of this type is equipped yet, so nothing is unequipped.
                if (unequipWeaponRef != null)
                {
                    gameState.Inventory.UnequipWeapon(unequipWeaponRef.id);
                }

                // Equip weapon
                gameState.Inventory.EquipWeapon(id);
                _callbackReceiver.OnEquipItem(id);

                // Compare previos power with new power and call callback if changed
                long newPower = InventoryUtils.GetWeaponAttackPower(reference, gameState.Inventory);
                // The power before and after the change are both the total attack power, so the
                // callback fires only when the total actually changed.
                if (newPower != currentPower)
                {
                    _callbackReceiver.OnAttackPowerChanged(newPower);
                }
            }
        }

        public PVPEventRewardRef PVPEventFinished(long rank, string eventName, string bracketId, bool clanEvent, DateTime now)
        {
            // A rank below 1 means no placement: null is returned and nothing is given.
            if (rank < 1)
            {
                return null;
            }
            PVPEventRef event_ref = reference.Get<PVPEventRef>(eventName);
            
            PVPEventRewardRef reward = GetEventRewardForPlace(eventName, bracketId, rank, clanEvent);
            if (reward != null)
            {
                // Events that have an invasion bot are reported as invasion-event rewards; all
                // others are reported as PvP-event rewards.
                GiveReward(reward, now, event_ref.invasionBotRef==null ? EventSource.PvpEvent : EventSource.InvasionEvent);
            }

            return reward;
        }

        public void ClearEventVars()
        {
            // Only global PvP events save their name and the AP earned as the last finished event,
            // and this happens before AP is reset. CurrentEventName itself is left as it is.
            if (!string.IsNullOrEmpty(gameState.PlayerData.CurrentEventName))
            {
                var currentEvent = reference.Find<PVPEventRef>(gameState.PlayerData.CurrentEventName);
                if (currentEvent!=null && currentEvent.eventType==EventType.PVPGlobalEvent)
                {
                    gameState.PlayerData.LastFinishedEventName = gameState.PlayerData.CurrentEventName;
                    gameState.PlayerData.APInLastFinishedEvent = gameState.AP;
                }
            }
            gameState.AP = 0;
            gameState.consecutiveWins = 0;
			// AP and consecutive wins are zeroed for every event type, and the invasion event is
			// finished as well.
			GetInvasionRules().FinishInvasionEvent();
        }

        public List<PVPEventRewardRef> GetRewardsForEvent(string eventId, string bracketId = null, bool clanEvent = false)
        {
            if (!string.IsNullOrEmpty(eventId))
            {
                var pvpEvent = reference.Get<PVPEventRef>(eventId);
                // Non-bracket events return clan or player rewards from the event itself. Bracket
                // events need a bracket id. Any other case, including an empty event id, returns a
                // new empty list.
                if (pvpEvent.eventType != EventType.PVPBracketEvent)
                {
                    if (clanEvent)
                    {
                        return pvpEvent.clanRewards;
                    } else
                    {
                        return pvpEvent.rewards;
                    }
                }
                else if (!string.IsNullOrEmpty(bracketId))
                {
                    var bracket = reference.Get<PVPEventBracketRef>(bracketId);
                    return bracket.rewards;
                }
            }
            return new List<PVPEventRewardRef>();
        }

        public void SetBragData(string opponentId, string mailId, bool onChallenge = false)
        {
            // The opponent, the mail and the challenge flag are overwritten together.
            gameState.BragData.opponentId = opponentId;
            gameState.BragData.mailId = mailId;
            gameState.BragData.challenge = onChallenge;
        }
        public void ResetBragData()
        {
            gameState.BragData.Reset();
        }

        #region boosts
        public bool CanActivateBoosts(long count)
        {
            // True when at least count boosts are owned.
            return gameState.Inventory.GetCountableItemCount(CountableItemType.boost) >= count;
        }

        void ActivateBoosts(long count)
        {
            // The count is not checked here; CanActivateBoosts answers that. Boosts move from the
            // inventory into the active counter.
            gameState.Inventory.RemoveCountableItem(CountableItemType.boost, count);
            gameState.boostsActive += count;
        }

        long GetActiveBoostsCount()
        {
            return gameState.boostsActive;
        }

        public float GetBoostsBPPercentBonus(long activatedBoosts)
        {
            var boostRef = reference.Get<BoostRef>(CountableItem.id(CountableItemType.boost));
            // The bonus is read from the boost's curve at the number of boosts activated, not
            // computed linearly.
            return boostRef.boostsBonusesCurve.Evaluate(activatedBoosts);
        }

        public bool IsInstantUpgrades()
        {
            // This and the following flags are true while their counter is above zero.
            return gameState.instantUpgrades > 0;
        }

        public bool IsEndlessMode()
        {
            return gameState.endlessMode > 0;
        }

        public bool IsMaxEnergyBonus()
        {
            return gameState.maxEnergyBonus > 0;
        }

        public bool IsEndlessFastForward()
        {
            return gameState.endlessFFW > 0;
        }
        #endregion //boosts

        #region vip

        /// <summary>
        /// A player with a running subscription is a VIP.
        /// </summary>
        public bool IsVIP()
        {
            // Any subscription in the list counts. Expired entries are only pruned in RefreshSubs.
            return gameState.subscriptions.Count > 0;
        }

        private static bool IsDayChanged(DateTime last, DateTime now)
        {
            // Dates are compared in local time, so 23:50 and 00:10 the next local day count as a
            // day change even though only 20 minutes passed.
            return last.ToLocalTime().Date != now.ToLocalTime().Date;
        }

        private RewardData GetVipReward()
        {
            var rewardRef = reference.Find<RewardRef>("vip_daily_reward");
            // Without a "vip_daily_reward" reference, no reward is built and VipDaily pays
            // nothing.
            return rewardRef == null ? null : CreateRewardDataFromRewardRef(true, rewardRef);
        }

        public void VipDaily(DateTime now)
        {
            if (!IsVIP())
                return;

            // A reward is due on the first call, or when the local date differs from the last
            // recorded call.
            if (gameState.PlayerData.lastVipPrize == null ||
                IsDayChanged((DateTime)gameState.PlayerData.lastVipPrize, now))
            {
                RewardData reward = GetVipReward();
                // A reward with a non-positive amount is skipped, but the time below is still
                // stored.
                if (reward != null && reward.amount > 0)
                    AddCurrencyFromReward(reward, EventSource.VIP, true);
            }
            // The time is stored on every VIP call, paid or not, so the day test compares against
            // the latest call rather than the last payout.
            gameState.PlayerData.lastVipPrize = now;
        }
        #endregion //vip

        #region subscriptions 

        public virtual void RefreshSubs(List<SubscriptionState> renewals, DateTime now)
        {
            bool anyChanges = false;
            // With a null list, nothing is added, expired subscriptions are not pruned and
            // benefits are not refreshed.
            if (renewals != null)
            {
                foreach (var renewal in renewals)
                {
                    // A renewal not already held marks a change even if it ends up not being
                    // added. Older entries for the same product are dropped; the renewal is added
                    // only if no entry for that product remains. Example: held A to day 10 plus
                    // renewal A to day 40 replaces the entry. Renewal A to day 5 keeps the held
                    // one.
                    var alreadyHadSub = gameState.subscriptions.Contains(renewal);
                    if (!alreadyHadSub)
                    {
                        anyChanges = true;
                        // remove previous older subs
                        gameState.subscriptions.RemoveAll(subState => subState.productId == renewal.productId
                            && subState.expirationTime < renewal.expirationTime);
                        // If there is no other sub with the same id then add the renewal
                        var colocationSubs = gameState.subscriptions.Find(s => s.productId == renewal.productId);
                        if (colocationSubs == null)
                        {
                            gameState.subscriptionsBoth = true;
                            gameState.subscriptions.Add(renewal);
                        }
                    }
                }
                // remove expired subs
                if (0 < gameState.subscriptions.RemoveAll(subState => subState.expirationTime < now))
                {
                    anyChanges = true;
                }
            }
            if (anyChanges)
            {
                ActualizeBenefits(now);
            }
        }
        #endregion //subscriptions
    }
}
