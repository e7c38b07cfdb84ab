/*
 * Broadcasts that a rocketeer, passed as a plain object, finished aiming. Here massive must be
 * given explicitly.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageRocketeerAimingFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRocketeerAimingFinished(object rocketeer, bool massive);
		}

		public void Send(object rocketeer, bool massive)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnRocketeerAimingFinished(rocketeer, massive);
			});
		}
	}
}
