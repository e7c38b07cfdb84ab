/*
 * Broadcasts the PlayerNode involved when a node change starts, via OnPlayerNodeChangeStarted.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerNodeChangeStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerNodeChangeStarted(PlayerNode node);
		}

		public void Send(PlayerNode node)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnPlayerNodeChangeStarted(node);
			});
		}
	}
}
