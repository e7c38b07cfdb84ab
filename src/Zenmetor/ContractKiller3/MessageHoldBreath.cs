/*
 * Broadcasts whether hold-breath is pressed or released to every subscriber through OnHoldBreath.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageHoldBreath : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnHoldBreath(bool pressed);
		}

		public void Send(bool pressed)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnHoldBreath(pressed);
			});
		}
	}
}
