/*
 * Keeps, per weapon type, the five robot-shield parameter values of the highest-tier evolved
 * weapon in the player's inventory, along with that weapon's tier, and hands them out for weapons
 * of that tier or above. Records are built lazily: GetQuaziEvolutedParameter recalculates a type
 * whose record is missing or nulled, or that has no stored tier. Buying an evolution-tier upgrade
 * nulls that weapon type's record through the message subscription, and Invalidate drops both
 * tables.
 */
using Zenmetor.ContractKiller3;
using static Zenmetor.ContractKiller3.Message;
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;

namespace Services
{
    /// <summary>
    /// Caches, per weapon type, the shield parameters of the highest-tier evolved weapon the player
    /// owns, which weapons of its tier and above take; a lower-tier weapon takes its own evolved ones.
    /// </summary>
    public class EvolvedWeaponParametersCache : ISubscriber, MessageWeaponUpgradeBought.ISubscriber
    {
        /// <summary>
        /// Per weapon type, parameter values taken from the max-tier evolved weapon. A null value
        /// marks the type as stale, which is how SetTypeDirty leaves it.
        /// </summary>
        Dictionary<Zenmetor.ContractKiller3.Model.WeaponType, Dictionary<Zenmetor.ContractKiller3.Model.UpgradeType, double>> _cache = new Dictionary<WeaponType, Dictionary<UpgradeType, double>>();

        /// <summary>
        /// tier including which we have full parameters
        /// </summary>
        Dictionary<WeaponType, float> _maxTiers = new Dictionary<WeaponType, float>();

        /// <summary>
        /// These are the only parameters Calculate stores. Asking for any other id on a weapon at
        /// or above the stored tier returns false with value 0.
        /// </summary>
        static UpgradeType[] _cachedUpgradesTypes = new UpgradeType[]
        {
            UpgradeType.weapon_parameter_robot_shield_damage,
            UpgradeType.weapon_parameter_robot_shield_critical_chance,
            UpgradeType.weapon_parameter_robot_shield_critical_damage,
            UpgradeType.weapon_parameter_robot_shield_distortion,
            UpgradeType.weapon_parameter_robot_shield_bleed_through
        };

        public EvolvedWeaponParametersCache()
        {
            GameMessenger.Get<MessageWeaponUpgradeBought>().Subscribe(this);
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the object, so the subscription stays in
        /// place until then.
        /// </summary>
        ~EvolvedWeaponParametersCache()
        {
            GameMessenger.Get<MessageWeaponUpgradeBought>().Unsubscribe(this);
        }

        /// <summary>
        /// Clears cached parameters and the tier table, so a type whose evolved weapons are gone
        /// keeps no old tier.
        /// </summary>
        public void Invalidate()
        {
            _cache = new Dictionary<WeaponType, Dictionary<UpgradeType, double>>();
            _maxTiers = new Dictionary<WeaponType, float>();
        }

        public void SetTypeDirty(WeaponType type)
        {
            // Only the record is nulled. The stored tier stays until the next Calculate finds an
            // evolved weapon of this type and overwrites it.
            _cache[type] = null; // invalidate to recalculate next the time
        }
        
        public bool GetQuaziEvolutedParameter(PlayerWeaponRef weapon, UpgradeType parameterId, out double value)
        {
            WeaponType type = weapon.Get_type();
            float tier = 0;

            Dictionary<UpgradeType, double> typeRecord = null;
            // When no evolved weapon of the type exists, Calculate stores no tier. This branch
            // then runs again on every call, and tier ends at 0.
            if (!_cache.TryGetValue(type, out typeRecord) || typeRecord == null || !_maxTiers.TryGetValue(type, out tier))
            {
                typeRecord = new Dictionary<UpgradeType, double>();
                _cache[type] = typeRecord;
                Calculate(type, typeRecord);
                _maxTiers.TryGetValue(type, out tier);
            }

            // Example: with a stored tier of 3, a 2-star weapon takes its own value and returns
            // true. A 3- or 5-star weapon takes the cached tier-3 value.
            if (tier > weapon.stars)
            {
                value = weapon.GetBaseRobotParameterValue(parameterId, true);
                return true;
            }

            return typeRecord.TryGetValue(parameterId, out value);
        }

        #region Calculation and subscription

        public void OnWeaponUpgradeBought(PlayerWeaponRef weaponRef, WeaponUpgradeRef upRef)
        {
            if (upRef.parameter_id == UpgradeType.weapon_parameter_evolution_tier)
            {
                SetTypeDirty(weaponRef.Get_type());
            }
        }

        void Calculate(WeaponType type, Dictionary<UpgradeType, double> upgrades)
        {
            PlayerWeaponRef maxTierEvolvedWeapon = Zenmetor.ContractKiller3.Model.InventoryUtils.GetMaxTierEvolvedWeaponOfType(Env.play.reference, type, Env.play.rules.gameState.Inventory);
            if (maxTierEvolvedWeapon != null)
            {
                _maxTiers[type] = maxTierEvolvedWeapon.stars;

                for (int i = 0; i < _cachedUpgradesTypes.Length; i++)
                {
                    UpgradeType upType = _cachedUpgradesTypes[i];
                    double upValue = 0;
                    float value = maxTierEvolvedWeapon.GetBaseRobotParameterValue(upType, true);

                    if (!upgrades.TryGetValue(upType, out upValue) || upValue < value)
                    {
                        upgrades[upType] = value;
                    }
                }
            }
        }
        #endregion






    }


}
