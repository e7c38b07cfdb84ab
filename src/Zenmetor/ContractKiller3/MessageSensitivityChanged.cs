/*
 * Broadcasts the new sensitivity level as an integer to every subscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageSensitivityChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnSensitivityChanged(int level);
		}

		public void Send(int level)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnSensitivityChanged(level);
			});
		}
	}
}
