using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for the server's clock; the client also sends it as its heartbeat.
	/// </summary>
	public class GetCurrentUTCTimeRequest : AbstractTelbetoMessage
	{
		public GetCurrentUTCTimeRequest()
		{
			this.passthrough = null;
		}

		public GetCurrentUTCTimeRequest(string passthrough)
		{
			this.passthrough = passthrough;
		}

		public override string ToString()
		{
			return "GetCurrentUTCTimeRequest: " +
				"\n  passthrough: " + passthrough;
		}
	}
}
