using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to approve a player's request to join a group, refused when the group already has maxGroupSize members.
	/// </summary>
	public class ApproveJoinGroupRequestRequest : AbstractTelbetoMessage
	{
		public ApproveJoinGroupRequestRequest(string requestId, int maxGroupSize)
		{
			this.requestId = requestId;
			this.maxGroupSize = maxGroupSize;
			this.passthrough = null;
		}

		public ApproveJoinGroupRequestRequest()
		{
		}

		public string requestId
		{
			get;
			set;
		}

		public int maxGroupSize
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "ApproveJoinGroupRequestRequest: " +
				"\n  requestId: " + requestId +
				"\n  maxGroupSize: " + maxGroupSize +
				"\n  passthrough: " + passthrough;
		}
	}
}
