/*
 * Broadcasts a new HUDState value to every subscriber through OnHUDStateChanged.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageHUDState : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnHUDStateChanged(HUDState state);
		}

		public void Send(HUDState state)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnHUDStateChanged(state);
			});
		}
	}
}
