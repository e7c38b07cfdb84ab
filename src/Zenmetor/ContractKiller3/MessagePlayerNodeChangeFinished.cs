/*
 * Broadcasts the PlayerNode reached when a node change finishes, via OnPlayerNodeChangeFinished.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerNodeChangeFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerNodeChangeFinished(PlayerNode node);
		}

		public void Send(PlayerNode node)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnPlayerNodeChangeFinished(node);
			});
		}
	}
}
