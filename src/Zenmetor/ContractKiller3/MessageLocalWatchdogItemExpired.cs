/*
 * Broadcasts the id of an item whose local watchdog has expired to every subscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageLocalWatchdogItemExpired : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLocalWatchdogItemExpired(string itemId);
		}

		public void Send(string itemId)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnLocalWatchdogItemExpired(itemId);
			});
		}
	}
}
