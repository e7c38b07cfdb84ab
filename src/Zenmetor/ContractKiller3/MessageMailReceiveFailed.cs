/*
 * Broadcasts, with no data, that receiving mail failed, via OnMailReceiveFailed.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMailReceiveFailed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMailReceiveFailed();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnMailReceiveFailed();
			});
		}
	}
}
