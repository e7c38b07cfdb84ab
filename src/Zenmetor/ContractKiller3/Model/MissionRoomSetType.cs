namespace Zenmetor.ContractKiller3.Model
{
/// <summary>
/// Range of a mission's rooms, by which invasion opponents are matched on short- or long-range
/// power.
/// </summary>
public enum MissionRoomSetType
{
	Short,
	Long
}
}
