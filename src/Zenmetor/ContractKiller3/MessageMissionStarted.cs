/*
 * Broadcasts the id of a mission that has just started to every subscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMissionStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissionStarted(string missionId);
		}

		public void Send(string missionId)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnMissionStarted(missionId);
			});
		}
	}
}
