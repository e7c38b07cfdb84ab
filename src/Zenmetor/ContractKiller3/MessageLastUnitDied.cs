/*
 * Broadcasts, with no data, that the last unit has died, via OnLastUnitDied.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageLastUnitDied : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLastUnitDied();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnLastUnitDied();
			});
		}
	}
}
