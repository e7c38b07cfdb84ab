/*
 * Derives player-facing numbers from inventory data and the reference entries behind it: item
 * power and evolve power, weapon and base tiers, base parameters, player level progress and the
 * current base room set. Most methods first turn an item's stored upgrade ids into reference
 * entries through GetUpgradesRef, then sum or pick from them. Weapons take a separate path.
 * Upgrades of tier 1 and lower feed power, and tier 2 and higher feed evolve power. The amounts
 * come either from the upgrade itself or from the weapon's per-level tables. Tier lookups start at
 * 1 and add the installed tier upgrade's parameter value.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    public static class InventoryUtils
    {
        public static List<T> GetUpgradesRef<T>(this IReference reference, UpgradesData allUpgrades) where T : UpgradeRef
        {
            // A null dictionary yields an empty list; otherwise the result holds one entry per
            // stored upgrade, in the dictionary's enumeration order.
            if (allUpgrades != null)
            {
                List<T> upgrades = new List<T>(allUpgrades.Count);
                Dictionary<InternedString, EntityRef> dict = reference.GetRefDict<T>();

                foreach (var upgrade in allUpgrades)
                {
                    EntityRef upgradeRef;
                    // An id missing from the reference dictionary leaves upgradeRef null, and that
                    // null is still added, so the list length matches allUpgrades.Count.
                    dict.TryGetValue(upgrade.Value, out upgradeRef);
                    upgrades.Add((T)upgradeRef);
                }

                return upgrades;
            }

            return new List<T>(0);
        }

        /// <summary>
        /// Same lookup with the upgrades as the extension receiver, for call sites that start from
        /// UpgradesData.
        /// </summary>
        public static List<T> GetUpgradesRef<T>(this UpgradesData allUpgrades, IReference reference) where T : UpgradeRef
        {
            return GetUpgradesRef<T>(reference, allUpgrades);
        }

        /// <summary>
        /// Returns the first listed parent that upgrades the same parameter at the same tier, or
        /// null when no parent does.
        /// </summary>
        public static WeaponUpgradeRef GetWeaponUpgradeParent(WeaponUpgradeRef upgradeRef)
        {
            foreach (var parent in upgradeRef.Parents)
            {
                WeaponUpgradeRef weaponUpgradeRef = parent as WeaponUpgradeRef;

                if (weaponUpgradeRef.parameter_id == upgradeRef.parameter_id && weaponUpgradeRef.tier == upgradeRef.tier)
                {
                    return weaponUpgradeRef;
                }
            }

            return null;
        }
        public static BaseUpgradeRef GetBaseUpgradeParent(BaseUpgradeRef upgradeRef)
        {
            foreach (var parent in upgradeRef.Parents)
            {
                BaseUpgradeRef baseUpgradeRef = parent as BaseUpgradeRef;

                // Parents are checked in listed order, and a parent on the same parameter is
                // returned at once.
                if (baseUpgradeRef.parameter_id == upgradeRef.parameter_id)
                {
                    return baseUpgradeRef;
                }
                else if (baseUpgradeRef.parameter_id == UpgradeType.base_parameter_tier)
                {
                    // When the parent is a base tier upgrade, the search steps over it and checks
                    // that parent's own parents for the same parameter.
                    foreach (var realParent in parent.Parents)
                    {
                        BaseUpgradeRef realUpgradeRef = realParent as BaseUpgradeRef;
                        if (realUpgradeRef.parameter_id == upgradeRef.parameter_id)
                        {
                            return realUpgradeRef;
                        }
                    }
                }
            }

            // Null when neither a direct parent nor a parent reached through a tier upgrade
            // matches.
            return null;
        }

        public static RoomWaveSetRef.RoomSetType GetBaseType(IReference reference, InventoryData inventoryData)
        {
            // Resolves the room set stored in the inventory and reports the mission room set type
            // it belongs to.
            var baseRef = reference.Get<BaseRoomSetRef>(inventoryData.GetBaseRoomSet());
            return baseRef.GetMissionRoomSetType();
        }

        public static List<PlayerWeaponRef> GetListWeaponsOfType(this IReference reference, InventoryData inventoryData, WeaponType wType)
        {
            // The result keeps inventory order, and is empty when no owned weapon has the type.
            List<PlayerWeaponRef> weaponsOfType = new List<PlayerWeaponRef>();

            foreach (string weaponId in inventoryData.GetAllWeapons())
            {
                PlayerWeaponRef weaponRef = reference.Get<PlayerWeaponRef>(weaponId);
                if (weaponRef.Get_type() == wType)
                {
                    weaponsOfType.Add(weaponRef);
                }
            }

            return weaponsOfType;
        }

        public static long GetWeaponAttackPower(IReference reference, InventoryData inventoryData)
        {
            // Starting from 0 makes an empty loadout give 0; the result is the strongest single
            // equipped weapon, not a sum.
            long bestPweWeaponPower = 0;

            foreach (var weaponID in inventoryData.GetEquippedWeaponIds())
            {
                PlayerWeaponRef playerWeaponRef = reference.Get<PlayerWeaponRef>(weaponID);

                long weaponPower = GetPower(reference, playerWeaponRef, inventoryData);

                if (weaponPower > bestPweWeaponPower)
                {
                    bestPweWeaponPower = weaponPower;
                }
            }
            return bestPweWeaponPower;
        }

        public static UpgradesData GetBaseUpgrades(this InventoryData inventoryData)
        {
            return inventoryData.GetUpgrades(inventoryData.GetEquippedBaseUnitSet());
        }

        public static long GetBasePower(IReference reference, InventoryData inventoryData)
        {
            BaseUnitSetRef baseUnitSetRef = reference.Get<BaseUnitSetRef>(inventoryData.GetEquippedBaseUnitSet());

            return GetPower(reference, baseUnitSetRef, inventoryData);
        }

        public static long GetPower<T>(IReference reference, T iPowerRef, InventoryData inventoryData) where T : EntityRef, IPowerRef
        {
            // Passes the reference's own id on, so the item is looked up in the inventory under
            // that id.
            return GetPower(reference, (string)iPowerRef.id, iPowerRef, inventoryData);
        }

        public static long GetPower<T>(IReference reference, string id, T iPowerRef, InventoryData inventoryData) where T : IPowerRef
        {
            long power = 0;

            // Missing refs and items the inventory does not hold count as 0.
            if (iPowerRef == null || !inventoryData.HasItem(id))
            {
                return power;
            }

            power = iPowerRef.power;

            UpgradesData upgrades = inventoryData.GetUpgrades(id);
            var upgradesRef = GetUpgradesRef<UpgradeRef>(reference, upgrades);

            // Weapons return GetPlayerWeaponPower, which starts again from the weapon's power and
            // adds only tier 1 and lower upgrades.
            PlayerWeaponRef playerWeaponRef = iPowerRef as PlayerWeaponRef;
            if (playerWeaponRef != null)
            {
                return GetPlayerWeaponPower(playerWeaponRef, upgradesRef);
            }

            foreach (UpgradeRef u in upgradesRef)
            {
                // Other items add the power of only those upgrades aimed at this id; base 200 with
                // upgrades of 30 and 20 for it gives 250.
                if (u.upgradable_item_id == id)
                {
                    power += u.power;
                }
            }

            return power;
        }

        public static void SelectUpgrades(List<WeaponUpgradeRef> dest, IEnumerable<WeaponUpgradeRef> source, System.Func<WeaponUpgradeRef, bool> filter)
        {
            // Depth-first with parent before children: an upgrade the filter rejects hides its
            // whole subtree, since its children are never visited.
            foreach (var upgrade in source)
            {
                if (filter.Invoke(upgrade))
                {
                    dest.Add(upgrade);
                    SelectUpgrades(dest, upgrade.Children.Cast<WeaponUpgradeRef>(), filter);
                }
            }
        }

        public static IEnumerable<WeaponUpgradeRef> GetAllWeaponUpgradesOfTier(PlayerWeaponRef weapon, int tier, bool excludeTierUpgrades)
        {
            // we need to exclude evolution and whole-tier upgrades b/c they show up in the menu in a special way
            if (excludeTierUpgrades)
            {
                // Where is deferred, so this filter runs each time the caller enumerates the
                // result.
                return weapon.upgrades.Where(u => u.tier == tier && u.parameter_id != UpgradeType.weapon_parameter_evolution_tier && 
                    u.parameter_id != UpgradeType.weapon_upgrade_whole_tier);
            }
            else
            {
                // Whole-tier upgrades are left out in both branches; only the evolution-tier
                // exclusion depends on the flag.
                return weapon.upgrades.Where(u => u.tier == tier && u.parameter_id != UpgradeType.weapon_upgrade_whole_tier);
            }

        }

        public static WeaponUpgradeRef GetWeaponTierUpgradeRef(PlayerWeaponRef weapon, int srcTier)
        {
            // Null when the weapon lists no evolution upgrade for that tier.
            return weapon.upgrades.FirstOrDefault(u => u.tier == srcTier && u.parameter_id == UpgradeType.weapon_parameter_evolution_tier);
        }

        public static WeaponUpgradeRef GetWeaponTierUpgradeAll(PlayerWeaponRef weapon, int srcTier)
        {
            // Null when the weapon lists no whole-tier upgrade for that tier.
            return weapon.upgrades.FirstOrDefault(u => u.tier == srcTier && u.parameter_id == UpgradeType.weapon_upgrade_whole_tier);
        }

        public static bool DoesWeaponHaveAllCommonUpgrades(PlayerWeaponRef weaponRef, UpgradesData upgradesData, IReference reference)
        {
            var upgradesRef = GetUpgradesRef<UpgradeRef>(reference, upgradesData);
            long currentPower = GetPlayerWeaponPower(weaponRef, upgradesRef);

            // Only tier 1 and lower upgrades feed this power, and the test is exact equality with
            // maxPower.
            return currentPower == weaponRef.maxPower;
        }

        public static PlayerWeaponRef GetMaxTierEvolvedWeaponOfType(IReference reference, WeaponType type, InventoryData inventoryData)
        {
            List<string> inventory = inventoryData.GetAllWeapons();
            Dictionary<InternedString, EntityRef> weaponsRef = reference.GetRefDict<PlayerWeaponRef>();
            PlayerWeaponRef bestMatchingWeaponRef = null;
            float bestStars = 0;

            for (int idx = 0; idx < inventory.Count; ++idx)
            {
                string id = inventory[idx];
                EntityRef entityRef = null;
                // Any inventory id that is not a known PlayerWeaponRef ends the whole search with
                // null, rather than skipping that id.
                if (!weaponsRef.TryGetValue(id, out entityRef) || !(entityRef is PlayerWeaponRef))
                {
                    return null;
                }

                PlayerWeaponRef pweRef = (PlayerWeaponRef)entityRef;
                if (pweRef.Get_type() != type)
                {
                    continue;
                }

                UpgradesData upgrades = inventoryData.GetUpgrades((string)pweRef.id);
                // Only weapons holding an evolution-tier upgrade count as evolved.
                if (!upgrades.ContainsKey(UpgradeType.weapon_parameter_evolution_tier))
                {
                    continue;
                }

                // Strict comparison: ties keep the earlier inventory weapon, and since bestStars
                // starts at 0 a weapon with 0 stars is never picked.
                if (bestStars < pweRef.stars)
                {
                    bestMatchingWeaponRef = pweRef;
                    bestStars = pweRef.stars;
                }
            }

            return bestMatchingWeaponRef;
        }

        public static long GetEvolvePower<T>(IReference reference, string id, T iPowerRef, InventoryData inventoryData) where T : IEvolvePowerRef
        {
            long evolvePower = 0;

            if (iPowerRef == null || !inventoryData.HasItem(id))
            {
                return evolvePower;
            }

            evolvePower = iPowerRef.evolvePower;

            UpgradesData upgrades = inventoryData.GetUpgrades(id);
            var upgradesRef = GetUpgradesRef<UpgradeRef>(reference, upgrades);

            PlayerWeaponRef playerWeaponRef = iPowerRef as PlayerWeaponRef;
            if (playerWeaponRef != null)
            {
                // An evolved weapon sums its own tier 2 and higher upgrades plus its base evolve
                // power.
                if (upgrades.ContainsKey(UpgradeType.weapon_parameter_evolution_tier))
                {
                    return GetPlayerWeaponEvolvePower(playerWeaponRef, upgradesRef);
                }
                else 
                {
                    // An unevolved weapon takes its value from the highest-star evolved weapon of
                    // its type; when there is none the result is 0.
                    PlayerWeaponRef maxWeapon = GetMaxTierEvolvedWeaponOfType(reference, playerWeaponRef.Get_type(), inventoryData);
                    if (maxWeapon != null)
                    {
                        // With this weapon at 3 stars and the best evolved one at 5, this weapon's
                        // evolvePower is returned; if the best evolved has 2 stars, its
                        // evolvePower is returned.
                        return maxWeapon.stars > playerWeaponRef.stars ? playerWeaponRef.evolvePower : maxWeapon.evolvePower;
                    }

                    return 0;
                }

            }

            // Non-weapons add the evolvePower of upgrades aimed at this id to their own.
            foreach (UpgradeRef u in upgradesRef)
            {
                if (u.upgradable_item_id == id)
                {
                    evolvePower += u.evolvePower;
                }
            }

            return evolvePower;
        }

        public static long GetPlayerWeaponPower(PlayerWeaponRef weapon, IEnumerable<UpgradeRef> upgrades)
        {
            long power = weapon.power;

            foreach (var upgrade in upgrades)
            {
                // Tier 2 and higher upgrades belong to the evolve power sum; power 100 with two
                // tier-1 upgrades worth 20 and one tier-2 upgrade gives 140.
                if (upgrade.tier > 1)
                {
                    continue;
                }

                power += GetWeaponUpgradePower(weapon, upgrade);
            }

            return power;
        }

        public static long GetWeaponUpgradePower(PlayerWeaponRef weapon, UpgradeRef upgrade)
        {
            long power;

            // An upgrade aimed at this weapon carries its own amount: power for tier 1 and lower,
            // evolvePower above that.
            if (upgrade.upgradable_item_id == weapon.id)
            {
                power = upgrade.tier <= 1 ? upgrade.power : upgrade.evolvePower;
            }
            else
            {
                // Any other upgrade reads the weapon's per-level table at upgrade.level, so that
                // level must be a valid index into both tables.
                power = upgrade.tier <= 1 ? weapon.upgradePowerByLevel[upgrade.level] : weapon.upgradeEvolvePowerByLevel[upgrade.level];
            }

            return power;
        }

        public static long GetPlayerWeaponEvolvePower(PlayerWeaponRef weapon, IEnumerable<UpgradeRef> upgrades)
        {
            long evolvePower = 0;
            bool isEvolved = false;

            foreach (var upgrade in upgrades)
            {
                // This is checked before the tier filter, so an evolution upgrade of any tier
                // marks the weapon evolved.
                if (upgrade.parameter_id == UpgradeType.weapon_parameter_evolution_tier)
                {
                    isEvolved = true;
                }

                if (upgrade.tier < 2)
                {
                    continue;
                }

                evolvePower += GetWeaponUpgradePower(weapon, upgrade);
            }

            // With evolvePower 50, a tier-1 evolution upgrade and two tier-2 upgrades worth 10
            // each, the result is 20 + 50 = 70; without the evolution upgrade it is 20.
            if (isEvolved)
            {
                evolvePower += weapon.evolvePower;
            }

            return evolvePower;
        }

        public static long GetCurrentSupportDronePower(IReference reference, InventoryData inventoryData)
        {
            return GetSupportDronePower(reference, inventoryData.GetSupportDrone());
        }

        public static long GetSupportDronePower(this IReference reference, SupportDroneData64 droneData)
        {
            // An empty or null Id means no drone and 0 power.
            if (string.IsNullOrEmpty(droneData.Id))
            {
                return 0;
            }

            SupportDroneRef droneRef = reference.Get<SupportDroneRef>(droneData.Id);
            SupportDroneLevelRef droneLevelRef = GetUpgradableLevelForXP<SupportDroneLevelRef>(droneRef, droneData.Xp, reference);
            // XP below every visible level yields no level and 0 power.
            return droneLevelRef != null ? droneLevelRef.power : 0;
        }

        public static T GetUpgradableLevelForXP<T>(EntityRef item, long xp, IReference reference) where T : EntityRef, IUpgradableLevelRef
        {
            T upgradableLevel = null;
            // Scans every T in the reference, keeping only non-hidden levels of this item.
            foreach (T level in reference.GetAll<T>())
            {
                if (level.item_id != item.id) continue;
                if (level.Get_hidden()) continue;
                if (level.xp_req <= xp)
                {
                    // Keeps the highest requirement not above xp: with levels at 0, 100 and 250
                    // and xp 180, the 100 level wins; equal requirements keep the first seen.
                    if (upgradableLevel == null || level.xp_req > upgradableLevel.xp_req)
                    {
                        upgradableLevel = level;
                    }
                }
            }

            return upgradableLevel;
        }

        public static LevelData SetLevelByExp(int experience, IReference reference)
        {
            // Walked in list order up to the first level whose required experience exceeds
            // experience; each level_index is later used minus 1 as a position in this list.
            var levelRefs = PlayerLevelRef.GetAllSorted(reference);
            int prevLevelIndex = 0;
            int nextLevelIndex = 0;
            for (int i = 0; i < levelRefs.Count; ++i)
            {
                PlayerLevelRef levelRef = levelRefs[i];
                if (levelRef.level_experience <= experience)
                {
                    prevLevelIndex = levelRef.level_index;
                    continue;
                }
                else
                {
                    nextLevelIndex = levelRef.level_index;
                    break;
                }
            }

            int levelPart = 0;
            // nextLevelIndex stays 0 when every level is reached, and the progress part is then 0.
            if (nextLevelIndex > 0)
            {
                long exp = experience - levelRefs[prevLevelIndex - 1].level_experience;
                // exp is long, so the scaling by the coefficient happens in 64 bits before the
                // division.
                exp = exp * PlayRules.ExpPercentPrecisionCoeff;
                exp = exp / (levelRefs[nextLevelIndex - 1].level_experience - levelRefs[prevLevelIndex - 1].level_experience);
                // With levels at 0, 100 and 300 and experience 150, prev is 2 and next is 3, so
                // the part is 50 × coeff / 200 + 1 with truncating division.
                levelPart = (int)exp + 1;
            }
            return new LevelData(prevLevelIndex, levelPart);
        }

        public static PlayerWeaponRef GetMaxTierCloseRangeWeapon(IReference reference, InventoryData inventory)
        {
            List<string> playerWeaponsIds = inventory.GetAllWeapons();
            List<PlayerWeaponRef> pweList = reference.GetAll<PlayerWeaponRef>();
            PlayerWeaponRef bestPwe = null;
            // find the owned close-range weapon with the most stars (ties keep the first found)
            for (int i = 0; i < pweList.Count; ++i)
            {
                var pweRef = pweList[i];
                // Only Assault and Heavy weapons count as close range.
                if (pweRef.Get_type() != WeaponType.Assault && pweRef.Get_type() != WeaponType.Heavy)
                {
                    continue;
                }
                // List.Contains is a linear scan, so cost grows with both list sizes; the result
                // stays null when no such weapon is owned.
                if (playerWeaponsIds.Contains((string)pweRef.id))
                {
                    bestPwe = (bestPwe != null && pweRef.stars <= bestPwe.stars) ? bestPwe : pweRef;
                }
            }
            return bestPwe;
        }

        public static int GetBaseTier(this IReference reference, InventoryData inventory)
        {
            // Reads the tier from the upgrades stored under the equipped base unit set.
            return GetBaseTier(reference, inventory.GetUpgrades(inventory.GetEquippedBaseUnitSet()));
        }

        public static int GetBaseTier(this IReference reference, UpgradesData baseUpgrades)
        {
            int tier = 1;
            string upgradeId;

            // Without a tier upgrade the base is tier 1; a parameter_value of 2 gives tier 3, with
            // the int cast truncating any fraction.
            if (baseUpgrades.TryGetValue(UpgradeType.base_parameter_tier, out upgradeId))
            {
                BaseUpgradeRef upgrade = reference.Get<BaseUpgradeRef>(upgradeId);
                // Base upgrade adds 1 to tier (see updater conf for tier upgrade)
                tier += (int)upgrade.parameter_value;
            }

            return tier;
        }

        public static int GetWeaponEvolutionTier(IReference reference, UpgradesData weaponUpgrades)
        {
            int tier = 1;
            string upgradeId;

            // Same rule as the base tier, keyed on the weapon evolution-tier upgrade.
            if (weaponUpgrades.TryGetValue(UpgradeType.weapon_parameter_evolution_tier, out upgradeId))
            {
                WeaponUpgradeRef upgrade = reference.Get<WeaponUpgradeRef>(upgradeId);
                // Weapon upgrade adds 1 to tier (see updater conf for tier upgrade)
                tier += (int)upgrade.parameter_value;
            }

            return tier;
        }

        public static int GetUpgradeTier(IReference reference, string item_id, UpgradesData upgradesData)
        {
            var baseUnitSetRef = reference.Find<BaseUnitSetRef>(item_id);
            // Any id that is not a base unit set is treated as a weapon.
            if (baseUnitSetRef != null)
            {
                return GetBaseTier(reference, upgradesData);
            }
            else
            {
                return GetWeaponEvolutionTier(reference, upgradesData);
            }
        }

        public static double GetBaseParameter(IReference reference, UpgradeType parameter_type, int tier, UpgradesData baseUpgrades)
        {
            double value = GetInitialValue(reference, tier, parameter_type);

            string upgradeId;
            // UpgradesData is keyed by type, so at most one upgrade applies per parameter, and its
            // value adds to the tier's initial value.
            if (baseUpgrades.TryGetValue(parameter_type, out upgradeId))
            {
                BaseUpgradeRef baseUpgradeRef = reference.Get<BaseUpgradeRef>(upgradeId);
                value += baseUpgradeRef.parameter_value;
            }

            return value;
        }

        public static double GetEconomyBaseParameter(this IReference reference, UpgradeType parameter_type, int tier, UpgradesData baseUpgrades)
        {
            double value = GetInitialValue(reference, tier, parameter_type);

            string economyUpgradeId;
            // Economy parameters come from the single economy upgrade, whose parameter list can
            // change several values; each entry matching parameter_type adds its value.
            if (baseUpgrades.TryGetValue(UpgradeType.base_parameter_economy, out economyUpgradeId))
            {
                BaseUpgradeRef economyUpgradeRef = reference.Get<BaseUpgradeRef>(economyUpgradeId);

                // With no economy upgrade or no parameter list, only the initial value is
                // returned.
                if (economyUpgradeRef.upgradeParameters == null)
                {
                    return value;
                }

                foreach (var parameter in economyUpgradeRef.upgradeParameters)
                {
                    if (parameter.a_parameter_id == parameter_type)
                    {
                        value += parameter.a_parameter_value;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// The base room set group of the highest level whose required upgrades are all among the
        /// base upgrades; null when no group qualifies.
        /// </summary>
        public static string GetCurrentBaseRoomSetGroupId(this IReference reference, UpgradesData baseUpgrades)
        {
            BaseRoomSetGroupRef current = null;
            foreach (var group in reference.GetAll<BaseRoomSetGroupRef>())
            {
                // All is true for an empty requirement list, so a group without requirements
                // qualifies; on equal levels the first found stays.
                if (group.GetRequiredUpgrades().All(u => baseUpgrades.ContainsValue((string) u)) && (current == null || group.level > current.level))
                {
                    current = group;
                }
            }
            return current == null ? null : (string) current.id;
        }

        /// <summary>
        /// A random base room set of the current group.
        /// </summary>
        public static string GetRandomBaseRoomSetId(this IReference reference, UpgradesData baseUpgrades)
        {
            string groupId = reference.GetCurrentBaseRoomSetGroupId(baseUpgrades);
            // The candidates are the room sets whose group_id equals the current group's id.
            var roomSet = reference.GetAll<BaseRoomSetRef>().FindAll(r => r.group_id == groupId).GetRandom();
            return roomSet == null ? null : (string) roomSet.id;
        }

        private static double GetInitialValue(IReference reference, int tier, UpgradeType parameter_type)
        {
            // Enumerable.First throws InvalidOperationException when no row matches, so every
            // parameter type asked for needs a BaseInitialParameterRef.
            BaseInitialParameterRef initialParam = reference.GetAll<BaseInitialParameterRef>().First(p => p.parameter_id == parameter_type);

            double value = 0;
            if (initialParam != null)
            {
                // GetValueForTier gives the tier-dependent starting value that upgrade values are
                // added to.
                value += initialParam.GetValueForTier(tier);
            }

            return value;
        }
    }
}
