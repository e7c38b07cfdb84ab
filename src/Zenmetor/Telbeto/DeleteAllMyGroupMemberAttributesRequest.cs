/*
 * Holds only the group name and type; no player id is carried in this request. The full
 * constructor sets both and clears the inherited passthrough, and the empty constructor leaves
 * them unset.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to delete every member attribute of this player in a group.
	/// </summary>
	public class DeleteAllMyGroupMemberAttributesRequest : AbstractTelbetoMessage
	{
		public DeleteAllMyGroupMemberAttributesRequest(string groupName, string groupType)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.passthrough = null;
		}

		public DeleteAllMyGroupMemberAttributesRequest()
		{
		}

		public string groupName
		{
			get;
			set;
		}

		public string groupType
		{
			get;
			set;
		}

		public override string ToString()
		{
			// Writes one field per line, with passthrough last.
			return "DeleteAllMyGroupMemberAttributesRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  passthrough: " + passthrough;
		}
	}
}
