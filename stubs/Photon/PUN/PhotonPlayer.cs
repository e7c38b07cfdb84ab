// Stands in for Photon PUN (PhotonPlayer): see README.md.
using ExitGames.Client.Photon;
using Photon;

/// <summary>A player in the room; offline there is only the local one.</summary>
public class PhotonPlayer
{
    public PhotonPlayer(int id)
    {
        ID = id;
        customProperties = new Hashtable();
    }

    public int ID { get; private set; }

    public Hashtable customProperties { get; private set; }

    /// <summary>Merges the properties (a null value removes its key) and tells the room.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (!Room.Matches(customProperties, expectedValues))
            return;

        Room.Merge(customProperties, propertiesToSet);
        if (PhotonNetwork.room != null)
            PhotonNetwork.Callback(b => b.OnPhotonPlayerPropertiesChanged(new object[] { this, propertiesToSet }));
    }

    public override string ToString()
    {
        return "#" + ID.ToString("00");
    }
}
