using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to the deletion of member attributes for all members.
	/// </summary>
	public class DeleteGroupMemberAttributesForAllMembersResponse : AbstractTelbetoResponseMessage
	{
		public DeleteGroupMemberAttributesForAllMembersResponse()
		{
		}

		public override string ToString()
		{
			return "DeleteGroupMemberAttributesForAllMembersResponse: " +
				"\n  " + StatusToString();
		}
	}
}
