/*
 * Names the member attributes to remove from the sending player's entry in one group. Unlike the
 * requests that take playerIds, it carries no player id, only the group and the attribute names.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to delete the named member attributes of this player in a group.
	/// </summary>
	public class DeleteMyGroupMemberAttributesRequest : AbstractTelbetoMessage
	{
		public DeleteMyGroupMemberAttributesRequest(string groupName, string groupType, List<string> attributeNames)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			// The caller's list is stored by reference, not copied, so changing it before the
			// message is serialized changes what is sent.
			this.attributeNames = attributeNames;
			this.passthrough = null;
		}

		public DeleteMyGroupMemberAttributesRequest()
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

		public List<string> attributeNames
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "DeleteMyGroupMemberAttributesRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  attributeNames: " + attributeNames +
				"\n  passthrough: " + passthrough;
		}
	}
}
