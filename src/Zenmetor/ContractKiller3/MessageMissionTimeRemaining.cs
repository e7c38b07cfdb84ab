/*
 * Broadcasts the mission's remaining time as a whole number to every subscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMissionTimeRemaining : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissionTimeRemaining(int time);
		}

		public void Send(int time)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnMissionTimeRemaining(time);
			});
		}
	}
}
