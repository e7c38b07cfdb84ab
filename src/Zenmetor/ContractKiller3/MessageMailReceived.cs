using System.Collections.Generic;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
	public class MessageMailReceived : Message
	{
		/// <summary>
		/// Sent with the mail messages that a poll of the inbox brought in.
		/// </summary>
		public void Send(IEnumerable<MailMessage> messages)
		{
			SendAll(m => (m as ISubscriber).OnMailReceived(messages));
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnMailReceived(IEnumerable<MailMessage> messages);
		}
	}
}
