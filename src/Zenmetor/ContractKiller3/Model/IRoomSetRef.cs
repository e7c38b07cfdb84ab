/*
 * Reference data that reports which room set type its mission uses.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public interface IRoomSetRef
	{
		RoomWaveSetRef.RoomSetType GetMissionRoomSetType();
	}
}
