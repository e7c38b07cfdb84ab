using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request carrying a payload to the custom game server named by cgsId.
	/// </summary>
	public class CustomGameServerMessageRequest : AbstractTelbetoMessage
	{
		public CustomGameServerMessageRequest(object payload, string cgsId)
		{
			this.payload = payload;
			this.cgsId = cgsId;
			this.passthrough = null;
		}

		public CustomGameServerMessageRequest()
		{
		}

		public object payload
		{
			get;
			set;
		}

		public string cgsId
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "CustomGameServerMessageRequest: " +
				"\n  payload: " + payload +
				"\n  cgsId: " + cgsId +
				"\n  passthrough: " + passthrough;
		}
	}
}
