using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to accept an invitation to a group, refused when the group already has maxGroupSize members.
	/// </summary>
	public class AcceptJoinGroupInviteRequest : AbstractTelbetoMessage
	{
		public AcceptJoinGroupInviteRequest(string invitiationId, int maxGroupSize)
		{
			this.invitiationId = invitiationId;
			this.maxGroupSize = maxGroupSize;
			this.passthrough = null;
		}

		public AcceptJoinGroupInviteRequest()
		{
		}

		public string invitiationId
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
			return "AcceptJoinGroupInviteRequest: " +
				"\n  invitiationId: " + invitiationId +
				"\n  maxGroupSize: " + maxGroupSize +
				"\n  passthrough: " + passthrough;
		}
	}
}
