/*
 * Holds the group name and type and the ids of the members whose attributes are to be deleted. The
 * full constructor sets all three and clears the inherited passthrough, while the empty
 * constructor leaves them at their defaults.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to delete every member attribute of the given members of a group.
	/// </summary>
	public class DeleteAllGroupMemberAttributesRequest : AbstractTelbetoMessage
	{
		public DeleteAllGroupMemberAttributesRequest(string groupName, string groupType, List<string> playerIds)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.playerIds = playerIds;
			this.passthrough = null;
		}

		public DeleteAllGroupMemberAttributesRequest()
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

		public List<string> playerIds
		{
			get;
			set;
		}

		public override string ToString()
		{
			// playerIds is printed through List.ToString, which gives the list's type name rather
			// than the ids.
			return "DeleteAllGroupMemberAttributesRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  playerIds: " + playerIds +
				"\n  passthrough: " + passthrough;
		}
	}
}
