using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for the chat rooms the player is in.
	/// </summary>
	public class GetJoinedRoomsRequest : AbstractTelbetoMessage
	{
		public GetJoinedRoomsRequest()
		{
			this.passthrough = null;
		}

		public override string ToString()
		{
			return "GetJoinedRoomsRequest: " +
				"\n  passthrough: " + passthrough;
		}
	}
}
