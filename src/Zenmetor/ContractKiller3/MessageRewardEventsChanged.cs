/*
 * Broadcasts, with no data, that reward events changed, via OnRewardEventsChanged.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageRewardEventsChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRewardEventsChanged();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnRewardEventsChanged();
			});
		}
	}
}
