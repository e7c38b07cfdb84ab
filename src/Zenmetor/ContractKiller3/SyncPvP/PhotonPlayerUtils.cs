/*
 * Reads and writes custom properties on a Photon player. Reads fall back to the default when the
 * player is null, the key is missing or the stored value is not of type T. Writes to a null player
 * are dropped.
 */
using ExitGames.Client.Photon;
using ExitGames.PUN;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public static class PhotonPlayerUtils
    {
        public static T GetCustomProperty<T>(PhotonPlayer photonPlayer, string propertyName, T defaultValue)
        {
            object value;
            if (photonPlayer != null && photonPlayer.customProperties.TryGetValue(propertyName, out value))
            {
                if (value is T)
                {
                    return (T)value;
                }
            }

            return defaultValue;
        }

        public static void SetCustomProperty<T>(PhotonPlayer photonPlayer, string propertyName, T propertyValue)
        {
            Hashtable hash = new Hashtable();
            hash.Add(propertyName, propertyValue);

            SetCustomProperties(photonPlayer, hash);
        }

        public static void SetCustomProperties(PhotonPlayer photonPlayer, Hashtable properties)
        {
            if (photonPlayer != null)
            {
                // No expected values are passed, so the update is applied without a
                // compare-and-set check.
                photonPlayer.SetCustomProperties(properties, null, false);
            }
        }
    }
}
