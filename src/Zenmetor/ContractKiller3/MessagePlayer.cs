/*
 * Broadcasts a player event from Type to every subscriber. Died is currently the only value.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayer : Message
	{
		public enum Type
		{
			Died,
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayer(Type messageType);
		}

		public void Send(Type messageType)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnPlayer(messageType);
			});
		}
	}
}
