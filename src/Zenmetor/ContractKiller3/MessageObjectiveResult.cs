/*
 * Broadcasts an ObjectiveResult to every subscriber through OnObjectiveResult.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageObjectiveResult : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnObjectiveResult(ObjectiveResult result);
		}

		public void Send(ObjectiveResult result)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnObjectiveResult(result);
			});
		}
	}
}
