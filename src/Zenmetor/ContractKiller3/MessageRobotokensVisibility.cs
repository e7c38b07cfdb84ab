/*
 * Broadcasts whether the robotokens display should be visible to every subscriber through
 * OnRobotokensVisibilityChanged.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageRobotokensVisibility : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRobotokensVisibilityChanged(bool visible);
		}

		public void Send(bool visible)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnRobotokensVisibilityChanged(visible);
			});
		}
	}
}
