// Stands in for Photon PUN (PhotonMessageInfo): see README.md.
/// <summary>Who sent an RPC or a serialized view, and when (PhotonNetwork.time at sending).</summary>
public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view)
    {
        this.sender = sender;
        this.timestamp = timestamp;
        photonView = view;
    }
}
