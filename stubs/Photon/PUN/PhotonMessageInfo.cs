// Stands in for Photon PUN (PhotonMessageInfo): see README.md.
/// <summary>When an RPC or a serialized view was sent (PhotonNetwork.time at sending).</summary>
public struct PhotonMessageInfo
{
    public readonly double timestamp;

    public PhotonMessageInfo(double timestamp)
    {
        this.timestamp = timestamp;
    }
}
