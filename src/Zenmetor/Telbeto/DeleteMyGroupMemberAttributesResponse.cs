using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to the deletion of this player's named member attributes.
	/// </summary>
	public class DeleteMyGroupMemberAttributesResponse : AbstractTelbetoResponseMessage
	{
		public DeleteMyGroupMemberAttributesResponse()
		{
		}

		public override string ToString()
		{
			return "DeleteMyGroupMemberAttributesResponse: " +
				"\n  " + StatusToString();
		}
	}
}
