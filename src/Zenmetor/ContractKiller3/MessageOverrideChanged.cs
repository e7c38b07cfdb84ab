/*
 * Broadcasts, with no data, that an override changed, via OnOverrideChanged.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageOverrideChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnOverrideChanged();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnOverrideChanged();
			});
		}
	}
}
