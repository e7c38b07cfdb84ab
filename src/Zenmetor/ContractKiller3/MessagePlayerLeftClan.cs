/*
 * Message that passes the time the player left the clan to OnPlayerLeftClan of subscribers through
 * SendAll.
 */
using System;

namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerLeftClan : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerLeftClan (DateTime clanLeaveTime);
		}
		
		public void Send(DateTime clanLeaveTime)
		{
			SendAll((m) => (m as ISubscriber).OnPlayerLeftClan(clanLeaveTime));
		}
    }
}
