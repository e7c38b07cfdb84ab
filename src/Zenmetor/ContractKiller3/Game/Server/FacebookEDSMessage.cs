/*
 * Facebook gift message between players: the sender, recipient ids, gift and message ids and the
 * message type.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class FacebookEDSMessage
	{
		public FacebookPlayer from;
		public List<string> to;
		public string giftId;
		public string messageId;
		public FBMessageType messageType;
	}
}
