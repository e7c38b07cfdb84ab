using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Serialized player record; field names and types are part of the saved format.
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public string CurrentEventName;
        public string CurrentBracketEventName;
        public string CurrentBracketEventBracketName;
        public string CurrentBracketEventBracketRefId;

        public string LastFinishedEventName;
        public int APInLastFinishedEvent;

        public long CurrentVIPEventHCSpent64;
        /// <summary>
        /// Both an int and a long field exist for the same total; readers must agree on which one
        /// is current.
        /// </summary>
        public int CurrentVIPEventHCSpent;

        public List<string> PendingVIPEventRewards = new List<string>(0);
        public List<string> ActiveLeaderboards = new List<string>(0);
        public DateTime LastLeaderboardSync;
        public DateTime? lastVipPrize;

        public string LastMissionCompleted;
        public int Experience;
        public int Level;
        public int LevelPercent;
        public int IAPsPurchased;
        public float RealMoneySpent;
        public int ChallengesTodayCount;
        public DateTime ChallengesDay;
        public int EnergyBars;
        public DateTime LastEnergyWaistOrRestore;
        /// <summary>
        /// Kept as int so older saved states still read; SupplyCountNew holds the double value.
        /// </summary>
        public int SupplyCount; // supply count stored as int to not break state upgrade
        public double SupplyCountNew;
        public DateTime LastTimeOfCollectSupply;
        public int Wins;
        public int Loses;
        public DateTime pvpUnBlockTime;
        public DateTime baseAttackedMaxTimeOfFinish;

        // completedMissions keeps missions that every player has to complete to unlock next tech tree mission
        public HashSet<string> CompletedMissions = new HashSet<string>();

        // completedRepeatableMissions keeps repeatables missions history besides last history record kept
        // as standard missions the last completed repeatable mission is in LastMissionCompleted field
        public Dictionary<string, DateTime> CompletedRepeatableMissions = new Dictionary<string, DateTime>(0);

        // OBSOLETE - to keep backward compatibility while client updates to use CompletedMissions/CompletedRepeatableMissions records
        public List<CompletedMissionData> CompletedMissions_02 = new List<CompletedMissionData>(0);
    }

    [Serializable]
    public class RevengedMailData
    {
        public string Id;
    }

    /// <summary>
    /// Drone record with a 64-bit XP; an empty Id marks no drone, which Clear restores.
    /// </summary>
    [Serializable]
    public class SupportDroneData64
    {
        public string Id = string.Empty;
        public long Xp;

        public SupportDroneData64()
        {
        }

        public SupportDroneData64(string id)
        {
            Id = id;
            Xp = 0;
        }

        /// <summary>
        /// Copies field by field; the string Id is immutable, so the copy shares no mutable state.
        /// </summary>
        public SupportDroneData64(SupportDroneData64 data)
        {
            Id = data.Id;
            Xp = data.Xp;
        }

        public SupportDroneData64 Clone()
        {
            return new SupportDroneData64(this);
        }

        public void Clear()
        {
            Id = string.Empty;
            Xp = 0;
        }
    }

    [Serializable]
    public class SupportDroneWeaponData
    {
        public string Id = string.Empty;
        public int Xp;
        /// <summary>
        /// -1 marks a weapon not placed in a slot.
        /// </summary>
        public int Inventory_index = -1; // PlayerCollectionService.WEAPON_SLOT_NOT_FOUND
        public int Count = 1;

        public SupportDroneWeaponData()
        {
        }

        public SupportDroneWeaponData(string id, int index)
        {
            Id = id;
            Inventory_index = index;
            Xp = 0;
            Count = 1;
        }

        public SupportDroneWeaponData(SupportDroneWeaponData data)
        {
            Id = data.Id;
            Xp = data.Xp;
            Inventory_index = data.Inventory_index;
            Count = data.Count;
        }

        public SupportDroneWeaponData Clone()
        {
            return new SupportDroneWeaponData(this);
        }
    }

    /// <summary>
    /// Same as SupportDroneWeaponData with 64-bit XP and count.
    /// </summary>
    [Serializable]
    public class SupportDroneWeaponData64
    {
        public string Id = string.Empty;
        public long Xp;
        public int Inventory_index = -1; // PlayerCollectionService.WEAPON_SLOT_NOT_FOUND
        public long Count = 1;

        public SupportDroneWeaponData64()
        {
        }

        public SupportDroneWeaponData64(string id, int index)
        {
            Id = id;
            Inventory_index = index;
            Xp = 0;
            Count = 1;
        }

        public SupportDroneWeaponData64(SupportDroneWeaponData64 data)
        {
            Id = data.Id;
            Xp = data.Xp;
            Inventory_index = data.Inventory_index;
            Count = data.Count;
        }

        public SupportDroneWeaponData64 Clone()
        {
            return new SupportDroneWeaponData64(this);
        }
    }

    /// <summary>
    /// The step is saved as its enum name, so renaming a member breaks saved states, while
    /// reordering members does not.
    /// </summary>
    [Serializable]
    public class TutorialData
    {
        public enum Step
        {
            Invalid = 0,
            Interim,                    // Interim step just to have a next tutorial step
            Start,                      // Beginning of tutorial
            Mission_001,                // Trigger to alert user to Mission that the Mission has he completed
            After_Mission_001,          // Blocks remaining mission screens shown after the first mission
            After_Mission_001_WithAssault, // Blocks remaining mission screens shown after the first mission and adds Assault for next missions
            Mission_002,                // Trigger to alert user to Mission that teaches about Weapons
            After_Mission_002,          // Trigger to Mother talk after second mission
            Mission_003,                // Trigger to alert user to Mission that the Mission has he completed and activate next flow with Upgrades
            After_Mission_003,          // Trigger to Mother talk after third mission
            After_Mission_003_WithUpgrade, // Trigger to Mother talk after third mission and upgrades for next missions
            Mission_004,                // Trigger to alert user to Mission that the Mission has he completed
            Wait_For_Mission_005,
            Mission_005,                // Trigger and blockade GEAR (to Hire) after speaking with Mother after Mission 005.  Don't give uptimes so keep map locked prior to speaking with Mother.
            Until_After_Mission_006,    // Block everything until the end of Mission 006 - this ensures the player wins missions 5 & 6 without the loss opening up troop hire in between.
            After_Mission_006,          // Immediately following conversation with handler, set up Hire state.  But play him on next login to give player a break after the big jump in complexity.
            Mission_1001,               // Talk to Dr Henderson
            WaitForSomeMissions,        // After Henderson before PVP
            Cheat_BeforePVP,
            PVP,
            Base,                       // First visit to War Base 
            BaseWithUpgrade,	        // first time the Engineer tells your to choose a Base Upgrade
            Collect,                    // The first time the player "collects" money - go to intro for new Currency mechanic
            Cheat_All,
            Complete,                   // Tutorial is complete
            Completed                   // Normal game play
        }

        public string CurrentStep;

        public void SetCurrentStep(Step step)
        {
            CurrentStep = step.ToString();
        }

        public Step GetCurrentStep()
        {
            // Throws on a null, empty or unknown name.
            return (Step)Enum.Parse(typeof(Step), CurrentStep);
        }

        public bool InProgress() { return GetCurrentStep() != Step.Completed; }
        public bool PVPIsFree() { if (GetCurrentStep() == Step.PVP) { return true; } return false; }
    }

    /// <summary>
    /// Maps each upgrade parameter to the id of the one upgrade applied for it, so each parameter
    /// holds at most one upgrade.
    /// </summary>
    public class UpgradesData : Dictionary<UpgradeType, string>
    {
    }
}
