/*
 * Holds a weapon's upgrade progress as one record per upgradable stat, mapped to XML. Each record
 * keeps its bought levels as a list of increments, so its level is the list's length and its stat
 * multiplier is one plus their sum.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    [XmlTypeAttribute("UpgradeData")]
    public class UpgradeData
    {
        /// <summary>
        /// By default there is one record each for damage, fire rate, clip size and reload time.
        /// </summary>
        public UpgradeParameterData[] Upgrades = new UpgradeParameterData[]
            {
                    new UpgradeParameterData(UpgradeType.weapon_parameter_damage),
                    new UpgradeParameterData(UpgradeType.weapon_parameter_fire_rate),
                    new UpgradeParameterData(UpgradeType.weapon_parameter_clip_size),
                    new UpgradeParameterData(UpgradeType.weapon_parameter_reload_time)
            };

        /// <summary>
        /// A linear search that returns the first record for the stat, or null when none matches.
        /// </summary>
        public UpgradeParameterData GetUpgrades(UpgradeType stat)
        {
            foreach (var entry in Upgrades)
            {
                if (entry.param == stat)
                {
                    return entry;
                }
            }

            return null;
        }
    }

    [XmlTypeAttribute("UpgradeParameterData")]
    public class UpgradeParameterData
    {
        [XmlIgnoreAttribute]
        public const int MAX_UPGRADE = 10;
        [XmlIgnoreAttribute]
        public const float IMPROVEMENT = 0.1f;        
       
        public UpgradeType param;
        /// <summary>
        /// The capacity is only a hint; AddUpgradeLevel enforces the cap.
        /// </summary>
        public List<float> upgrades = new List<float>(MAX_UPGRADE);

        /// <summary>
        /// Needed by XmlSerializer, which requires a parameterless constructor.
        /// </summary>
        public UpgradeParameterData()
        {

        }

        public UpgradeParameterData(UpgradeType parameter)
        {
            param = parameter;
        }

        public UpgradeType GetParameterType()
        {
            return param;
        }

        public int GetUpgradeLevel()
        {
            return upgrades.Count;
        }

        public float GetTotalUpgrade()
        {
            // For example, three levels of 0.1 give 1.3, and no levels give 1.
            float multiplier = 1f;

            foreach (var upgrade in upgrades)
            {
                multiplier += upgrade;
            }

            return multiplier;
        }

        /// <summary>
        /// Adds at most MAX_UPGRADE increments of IMPROVEMENT; further calls do nothing.
        /// </summary>
        public void AddUpgradeLevel()
        {
            if (GetUpgradeLevel() < MAX_UPGRADE)
            {
                upgrades.Add(IMPROVEMENT);
            }
        }

        public void RemoveUpgradeLevel()
        {
            if (GetUpgradeLevel() > 0)
            {
                upgrades.RemoveAt(GetUpgradeLevel() - 1);
            }
        }

        public string GetLevelString()
        {
            // Shown levels are 1-based, so 0 bought levels out of 10 reads as level 1 of 11.
            return Strings.GetStringFormat("LID_LEVEL_MIN_MAX", GetUpgradeLevel() + 1, MAX_UPGRADE + 1);
        }
    }
}
