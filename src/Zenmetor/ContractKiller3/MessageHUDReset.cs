/*
 * Broadcasts a HUD reset, with no data, to every subscriber through OnHUDReset.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageHUDReset : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnHUDReset();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnHUDReset();
			});
		}
	}
}
