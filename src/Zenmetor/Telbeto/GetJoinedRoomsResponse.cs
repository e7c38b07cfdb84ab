using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response listing the chat rooms the player is in.
	/// </summary>
	public class GetJoinedRoomsResponse : AbstractTelbetoResponseMessage
	{
		public GetJoinedRoomsResponse()
		{
		}

		public List<string> rooms
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetJoinedRoomsResponse: " +
				"\n  rooms: " + rooms +
				"\n  " + StatusToString();
		}
	}
}
