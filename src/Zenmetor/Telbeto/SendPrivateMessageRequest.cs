/*
 * Carries a chat message and its recipient, given in to. The text is stored and sent exactly as
 * given, and ToString prints it in full.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to send a chat message to one player.
	/// </summary>
	public class SendPrivateMessageRequest : AbstractTelbetoMessage
	{
		public SendPrivateMessageRequest(string to, string message)
		{
			this.to = to;
			this.message = message;
			this.passthrough = null;
		}

		public SendPrivateMessageRequest()
		{
		}

		public string to
		{
			get;
			set;
		}

		public string message
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "SendPrivateMessageRequest: " +
				"\n  to: " + to +
				"\n  message: " + message +
				"\n  passthrough: " + passthrough;
		}
	}
}
