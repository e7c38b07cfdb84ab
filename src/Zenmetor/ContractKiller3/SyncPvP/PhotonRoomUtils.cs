/*
 * Gives the same property access as PhotonPlayerUtils, but on the current room. When there is no
 * room, reads return the fallback and writes are dropped.
 */
using ExitGames.PUN;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public static class PhotonRoomUtils
    {
        public static T GetCustomProperty<T>(string propertyName, T defaultValue)
        {
            if (PhotonNetwork.room != null)
            {
                object value;
                if (PhotonNetwork.room.customProperties.TryGetValue(propertyName, out value))
                {
                    if (value is T)
                    {
                        return (T)value;
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Works like the overload above, but falls back to default(T): null for reference types
        /// and zero for numbers.
        /// </summary>
        public static T GetCustomProperty<T>(string propertyName)
        {
            if (PhotonNetwork.room != null)
            {
                object value;
                if (PhotonNetwork.room.customProperties.TryGetValue(propertyName, out value))
                {
                    if (value is T)
                    {
                        return (T)value;
                    }
                }
            }

            return default(T);
        }

        /// <summary>
        /// When expected is given, the server applies the change only if the room's current values
        /// match it. This gives clients a compare-and-set on shared properties.
        /// </summary>
        public static void SetCustomProperty<T>(string propertyName, T propertyValue, Hashtable expected = null)
        {
            var hash = new Hashtable();
            hash.Add(propertyName, propertyValue);

            SetCustomProperties(hash, expected);
        }

        public static void SetCustomProperties(Hashtable properties, Hashtable expected = null)
        {
            if (PhotonNetwork.room != null)
                PhotonNetwork.room.SetCustomProperties(properties, expected, false);
        }

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger() {
                // Each construction sets this logger's name to the fixed room-utils name.
                Logger.SetLoggerName("Gameplay.Photon.RoomUtils");
            }
        }
    }

}
