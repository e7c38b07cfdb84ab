using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a posted room message.
	/// </summary>
	public class SendRoomMessageResponse : AbstractTelbetoResponseMessage
	{
		public SendRoomMessageResponse()
		{
		}

		public override string ToString()
		{
			return "SendRoomMessageResponse: " +
				"\n  " + StatusToString();
		}
	}
}
