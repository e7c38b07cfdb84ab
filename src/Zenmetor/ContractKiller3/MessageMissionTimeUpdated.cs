/*
 * Broadcasts, with no data, that mission time changed; subscribers read the new time elsewhere.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMissionTimeUpdated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissionTimeUpdated();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnMissionTimeUpdated();
			});
		}
	}
}
