using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public static class GameStateVersioning
    {
        /// <summary>
        /// PLEASE note that this 'versionStr' param has to be in sync with 
        /// Resources/InterchangeDataConfig.txt as it goes to server as new clients version value.
        /// </summary>
        public const string VERSION_5_0_2 = "5.0.2";
        public const string VERSION_6_0_0 = "6.0.0";

        /// <summary>
        /// Each entry maps a version to the next, and every target needs a converter below, or the
        /// lookup throws.
        /// </summary>
        private static Dictionary<string, string> Conversions = new Dictionary<string, string>()
        {
            { VERSION_5_0_2, VERSION_6_0_0 }
        };

        /// <summary>
        /// gets game state with given version
        /// converts it (if needed) by gameStateConverters to new state and updates version field of GS
        /// </summary>
        private static Dictionary<string, IGameVersionConverter> Converters = new Dictionary<string, IGameVersionConverter>()
        {
            { VERSION_6_0_0, new GameVersionConverter_6_0_0() }
        };

        /// <summary>
        /// Walks the chain until a version has no next entry. It loops forever if the chain forms a
        /// cycle.
        /// </summary>
        public static GameState ConvertToNewest(GameState gameState, IReference reference)
        {
            string fromVersion = gameState.version;
            //like a linked list, find conversions					
            while (Conversions.ContainsKey(fromVersion))
            {
                string version = Conversions[fromVersion];
                gameState = Converters[version].Convert(gameState, reference);
                fromVersion = version;
            }
            gameState.version = fromVersion;
            return gameState;
        }

        /// <summary>
        /// Returns the version of game state which given build uses/time is working with.
        /// Input version should be checked against this version by 'versionStr' in GameState via GameState.HasVersion().
        /// </summary>
        /// <returns></returns>
        public static string GetCKTVVersion()
        {
            return VERSION_5_0_2;
        }

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("GameStateVersioning");
            }
        }
    }

    /// <summary>
    /// Moves mission history from the old list into the set and dictionary, then picks the last
    /// completed mission.
    /// </summary>
    public class GameVersionConverter_6_0_0 : IGameVersionConverter
    {
        public GameState Convert(GameState gameState, IReference reference)
        {
            // copy the collected completed missions to the new container
            PlayerData playerData = gameState.PlayerData;

            // Transfer data from the long list to two hash tables to save on memory / server bandwidth
            playerData.CompletedMissions = new HashSet<string>();
            // Both containers are replaced, so anything already in them is dropped.
            playerData.CompletedRepeatableMissions = new Dictionary<string, DateTime>();

            if (playerData.CompletedMissions_02 != null)
            {
                for (int i = 0; i < playerData.CompletedMissions_02.Count; i++)
                {
                    var compMission = playerData.CompletedMissions_02[i];
                    CompletedRepeatableMissionData repeatableData = compMission as CompletedRepeatableMissionData;
                    if (repeatableData != null)
                    {
                        // Add throws on a duplicate repeatable id, so the old list must hold each
                        // one only once.
                        playerData.CompletedRepeatableMissions.Add(repeatableData.Id, repeatableData.CompletionTime);
                    }
                    else
                    {
                        // HashSet ignores duplicates here.
                        playerData.CompletedMissions.Add(compMission.Id);
                    }
                }
            }

            // fill LastMissionCompleted with the last completed standard mission record
            if (playerData.CompletedMissions_02 != null && playerData.CompletedMissions_02.Count > 0)
            {
                // Walks from newest to oldest. When every record is a PVPWalledGardenBotRef,
                // LastMissionCompleted keeps its old value.
                for (int i = playerData.CompletedMissions_02.Count - 1; i >= 0; i--)
                {
                    MissionRef compMissionRef = reference.Get<MissionRef>(playerData.CompletedMissions_02[i].Id);
                    // do not use PVPWalledGardenBotRef as LastMissionCompleted (to show correct story in Gear page)
                    if (!(compMissionRef is PVPWalledGardenBotRef))
                    {
                        playerData.LastMissionCompleted = (string)compMissionRef.id;
                        break;
                    }
                }
            }
            else
            {
                playerData.LastMissionCompleted = string.Empty;
            }

            // delete the data in the old container - we don't need it for states after 6.1
            if (playerData.CompletedMissions_02 != null)
            {
                playerData.CompletedMissions_02.Clear();
            }

            return gameState;
        }
    }

    [Serializable]
    public class WeaponUpgradeData
    {
	    public string Id;
	
	    public WeaponUpgradeData() {}

        public static WeaponUpgradeData Create(string id)
        {
            WeaponUpgradeData data = new WeaponUpgradeData();
            data.Id = id;
            return data;
        }
    }

    /// <summary>
    /// Packs two shorts into one int, the first in the low 16 bits and the second in the high 16.
    /// </summary>
    public static class BitwiseUtils
    {
        public static int PackTwoShorts(short first, short second)
        {
            // The mask keeps a negative first value from sign-extending over the second.
            return ((int)second << 16) | ((int)first & 0xFFFF);
        }

        public static short GetFirstShort(int x)
        {
            return (short)(x & 0xFFFF);
        }

        public static short GetSecondShort(int x)
        {
            // Arithmetic shift keeps the second value's sign.
            return (short)(x >> 16);
        }
    }
}
