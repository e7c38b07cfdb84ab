namespace Zenmetor.ContractKiller3
{
	public class MessageItemBought : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnItemBought(string itemId, string currency);
		}

		/// <summary>
		/// Tells every subscriber which item was bought and with which currency.
		/// </summary>
		public void Send(string itemId, string currency)
		{
			SendAll(m => (m as ISubscriber).OnItemBought(itemId, currency));
		}
	}
}
