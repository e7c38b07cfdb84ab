namespace Zenmetor.ContractKiller3
{
	// See MessageClanPlayerChanged.  This class is only invoked
	// when someone leaves or enters the clan.  MessageClanPlayerChanged
	// chiefly targets invokation when clan base contribution is updated
	public class MessageClanChanged : Message
	{
		/// <summary>
		/// Sent only when someone leaves or enters the clan.
		/// </summary>
		public void Send()
		{
			SendAll(m => (m as ISubscriber).OnClanChanged());
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnClanChanged();
		}
	}
}
