/*
 * Broadcasts whether the mission tag should be visible to every subscriber through
 * OnMissionTagVisibilityChanged.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMissionTagVisibility : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissionTagVisibilityChanged(bool visible);
		}

		public void Send(bool visible)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnMissionTagVisibilityChanged(visible);
			});
		}
	}
}
