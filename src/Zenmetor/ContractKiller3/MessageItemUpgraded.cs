namespace Zenmetor.ContractKiller3
{
	public class MessageItemUpgraded : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnItemUpgraded(string itemId);
		}

		/// <summary>
		/// Tells every subscriber which item was upgraded.
		/// </summary>
		public void Send(string itemId)
		{
			SendAll(m => (m as ISubscriber).OnItemUpgraded(itemId));
		}
	}
}
