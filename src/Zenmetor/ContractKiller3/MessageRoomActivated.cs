/*
 * Broadcasts the Room that has just been activated to every subscriber through OnRoomActivated.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageRoomActivated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRoomActivated(Room newRoom);
		}

		public void Send(Room newRoom)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnRoomActivated(newRoom);
			});
		}
	}
}
