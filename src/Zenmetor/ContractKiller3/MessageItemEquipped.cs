/*
 * Broadcasts the id of a newly equipped item to every subscriber through OnItemEquipped.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageItemEquipped : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnItemEquipped(string itemId);
		}

		public void Send(string itemId)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnItemEquipped(itemId);
			});
		}
	}
}
