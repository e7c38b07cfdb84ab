namespace Zenmetor.ContractKiller3
{
	public class MessageTelbeToConnected : Message
	{
		/// <summary>
		/// Sent once the player has logged in to the social server.
		/// </summary>
		public void Send()
		{
			SendAll(m => (m as ISubscriber).OnTelbeToConnected());
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnTelbeToConnected();
		}
	}
}
