using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response carrying the custom game server's reply payload.
	/// </summary>
	public class CustomGameServerMessageResponse : AbstractTelbetoResponseMessage
	{
		public CustomGameServerMessageResponse()
		{
		}

		public object payload
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "CustomGameServerMessageResponse: " +
				"\n  payload: " + payload +
				"\n  " + StatusToString();
		}
	}
}
