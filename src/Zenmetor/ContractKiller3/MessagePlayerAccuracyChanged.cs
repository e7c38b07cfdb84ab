/*
 * Broadcasts the player's new dispersion value to every subscriber through OnAccuracyChanged.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerAccuracyChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAccuracyChanged(float dispersion);
		}

		public void Send(float dispersion)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnAccuracyChanged(dispersion);
			});
		}
	}
}
