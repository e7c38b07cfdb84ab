/*
 * Broadcasts the PlayerNode at which the player starts opening a door.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerStartOpeningDoor : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerStartOpeningDoor(PlayerNode node);
		}

		public void Send(PlayerNode node)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnPlayerStartOpeningDoor(node);
			});
		}
	}
}
