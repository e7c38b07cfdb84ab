/*
 * Broadcasts the Room the player has just entered to every subscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerChangedRoom : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerChangedRoom(Room newRoom);
		}

		public void Send(Room newRoom)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnPlayerChangedRoom(newRoom);
			});
		}
	}
}
