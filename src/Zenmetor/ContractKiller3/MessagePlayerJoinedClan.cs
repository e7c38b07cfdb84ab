namespace Zenmetor.ContractKiller3
{
	// This is invoked when the local player joins a clan.
	public class MessagePlayerJoinedClan : Message
	{
		/// <summary>
		/// Sent when the local player joins a clan.
		/// </summary>
		public void Send()
		{
			SendAll(m => (m as ISubscriber).OnPlayerJoinedClan());
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerJoinedClan();
		}
	}
}
