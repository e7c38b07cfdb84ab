/*
 * Broadcast message; Send calls OnClanXPChanged on subscribers through SendAll.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageClanXPChanged : Message
	{
		public void Send()
		{
			SendAll(m => (m as ISubscriber).OnClanXPChanged());
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnClanXPChanged();
		}
	}
}
