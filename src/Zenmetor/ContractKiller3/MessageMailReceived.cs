/*
 * Hands the received mail messages to every subscriber. Each subscriber gets the same enumerable,
 * so a lazy sequence is enumerated separately by each.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class MessageMailReceived : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMailReceived(IEnumerable<zenmetor.Telbeto.MailMessage> messages);
		}

		public void Send(IEnumerable<zenmetor.Telbeto.MailMessage> messages)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnMailReceived(messages);
			});
		}
	}
}
