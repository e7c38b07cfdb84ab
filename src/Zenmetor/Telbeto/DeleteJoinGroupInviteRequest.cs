using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to withdraw or turn down an invitation to a group, by its id.
	/// </summary>
	public class DeleteJoinGroupInviteRequest : AbstractTelbetoMessage
	{
		public DeleteJoinGroupInviteRequest(string invitiationId)
		{
			this.invitiationId = invitiationId;
			this.passthrough = null;
		}

		public DeleteJoinGroupInviteRequest()
		{
		}

		public string invitiationId
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "DeleteJoinGroupInviteRequest: " +
				"\n  invitiationId: " + invitiationId +
				"\n  passthrough: " + passthrough;
		}
	}
}
