/*
 * Broadcasts the PlayerNode the player has arrived at to every subscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerArriveToNode : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerArriveToNode(PlayerNode targetNode);
		}

		public void Send(PlayerNode targetNode)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnPlayerArriveToNode(targetNode);
			});
		}
	}
}
