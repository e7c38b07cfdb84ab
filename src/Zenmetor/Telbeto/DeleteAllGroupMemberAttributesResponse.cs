using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to the deletion of members' attributes.
	/// </summary>
	public class DeleteAllGroupMemberAttributesResponse : AbstractTelbetoResponseMessage
	{
		public DeleteAllGroupMemberAttributesResponse()
		{
		}

		public override string ToString()
		{
			return "DeleteAllGroupMemberAttributesResponse: " +
				"\n  " + StatusToString();
		}
	}
}
