/*
 * Broadcasts, with no data, that an in-app purchase went through, via OnIAPPurchaised.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageIAPPurchaised : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnIAPPurchaised();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnIAPPurchaised();
			});
		}
	}
}
