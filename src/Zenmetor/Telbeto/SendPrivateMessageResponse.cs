using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a private chat message.
	/// </summary>
	public class SendPrivateMessageResponse : AbstractTelbetoResponseMessage
	{
		public SendPrivateMessageResponse()
		{
		}

		public override string ToString()
		{
			return "SendPrivateMessageResponse: " +
				"\n  " + StatusToString();
		}
	}
}
