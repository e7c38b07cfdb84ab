// Stands in for Photon PUN (PhotonHandler): see README.md.
using ExitGames.PUN;

/// <summary>The component that PhotonNetwork keeps on its own object; each frame it hands on the callbacks that wait.</summary>
public class PhotonHandler : UnityEngine.MonoBehaviour
{
    public static CloudRegionCode BestRegionCodeInPreferences;

    private void Update()
    {
        PhotonNetwork.DispatchCallbacks();
    }
}
