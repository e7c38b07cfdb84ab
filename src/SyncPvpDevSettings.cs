/// <summary>
/// Holds the PUN cloud region, room name and mission id settings for synchronous PvP development.
/// </summary>
public class SyncPvpDevSettings : Settings.Object
{
	public ExitGames.PUN.CloudRegionCode	region;
	public string							roomName = "sync_pvp_room";
	public string							missionId = "sync_pvp_prototype";
}
