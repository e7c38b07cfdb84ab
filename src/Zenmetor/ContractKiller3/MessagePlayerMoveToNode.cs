/*
 * Broadcasts the PlayerNode the player is moving towards to every subscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerMoveToNode : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerMoveToNode(PlayerNode node);
		}

		public void Send(PlayerNode node)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnPlayerMoveToNode(node);
			});
		}
	}
}
