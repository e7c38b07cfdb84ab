/*
 * Broadcasts, with no data, that the Telbeto connection is established, via OnTelbeToConnected.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageTelbeToConnected : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTelbeToConnected();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnTelbeToConnected();
			});
		}
	}
}
