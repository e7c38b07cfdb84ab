// Stands in for Photon PUN (Room, RoomOptions, TypedLobby): see README.md.
using DictionaryEntry = System.Collections.DictionaryEntry;
using ExitGames.Client.Photon;

namespace Photon
{
    /// <summary>
    /// The room the local player is in; offline nobody else ever joins it. Kept in the Photon
    /// namespace so that it does not hide the game's own Room from the files that import its namespace.
    /// </summary>
    public class Room
    {
        public Room(RoomOptions options)
        {
            maxPlayers = options == null ? 0 : options.MaxPlayers;
            customProperties = new Hashtable();
        }

        public int playerCount
        {
            get { return PhotonNetwork.playerList.Length; }
        }

        public int maxPlayers { get; private set; }

        public Hashtable customProperties { get; private set; }

        /// <summary>
        /// Applies the properties when every expected value still stands (as the server checks
        /// them), and tells every PunBehaviour what changed.
        /// </summary>
        public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
        {
            if (!Matches(customProperties, expectedValues))
                return;

            Merge(customProperties, propertiesToSet);
            PhotonNetwork.Callback(b => b.OnPhotonCustomRoomPropertiesChanged(propertiesToSet));
        }

        internal static bool Matches(Hashtable current, Hashtable expected)
        {
            if (expected == null)
                return true;
            foreach (DictionaryEntry entry in expected)
            {
                if (!Equals(current[entry.Key], entry.Value))
                    return false;
            }
            return true;
        }

        internal static void Merge(Hashtable target, Hashtable properties)
        {
            foreach (DictionaryEntry entry in properties)
            {
                if (entry.Value == null)
                    target.Remove(entry.Key);
                else
                    target[entry.Key] = entry.Value;
            }
        }
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public int EmptyRoomTtl;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}
