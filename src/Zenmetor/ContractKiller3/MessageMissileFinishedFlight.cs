/*
 * Broadcasts that a missile, passed as a plain object, finished flying. massive defaults to false
 * when omitted.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMissileFinishedFlight : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissileFinishedFlight(object missile, bool massive);
		}

		public void Send(object missile, bool massive = false)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnMissileFinishedFlight(missile, massive);
			});
		}
	}
}
