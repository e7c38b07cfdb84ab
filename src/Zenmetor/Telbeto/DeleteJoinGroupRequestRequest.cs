using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to withdraw or turn down a request to join a group, by its id.
	/// </summary>
	public class DeleteJoinGroupRequestRequest : AbstractTelbetoMessage
	{
		public DeleteJoinGroupRequestRequest(string requestId)
		{
			this.requestId = requestId;
			this.passthrough = null;
		}

		public DeleteJoinGroupRequestRequest()
		{
		}

		public string requestId
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "DeleteJoinGroupRequestRequest: " +
				"\n  requestId: " + requestId +
				"\n  passthrough: " + passthrough;
		}
	}
}
