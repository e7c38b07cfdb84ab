using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to the deletion of this player's member attributes.
	/// </summary>
	public class DeleteAllMyGroupMemberAttributesResponse : AbstractTelbetoResponseMessage
	{
		public DeleteAllMyGroupMemberAttributesResponse()
		{
		}

		public override string ToString()
		{
			return "DeleteAllMyGroupMemberAttributesResponse: " +
				"\n  " + StatusToString();
		}
	}
}
