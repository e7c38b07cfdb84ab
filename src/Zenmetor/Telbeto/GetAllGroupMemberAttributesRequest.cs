/*
 * Asks for one page of all member attributes of the listed players in a group. pageIndex picks the
 * page and memberSize its size; both are sent as given, with no range check here.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for a page of every member attribute of the given members of a group.
	/// </summary>
	public class GetAllGroupMemberAttributesRequest : AbstractTelbetoMessage
	{
		/// <summary>
		/// Arguments map one to one onto the properties, and passthrough is set to null, so a
		/// request built this way starts without one.
		/// </summary>
		public GetAllGroupMemberAttributesRequest(string groupName, string groupType, List<string> playerIds, int pageIndex, int memberSize)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.playerIds = playerIds;
			this.pageIndex = pageIndex;
			this.memberSize = memberSize;
			this.passthrough = null;
		}

		public GetAllGroupMemberAttributesRequest()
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

		public int pageIndex
		{
			get;
			set;
		}

		public int memberSize
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetAllGroupMemberAttributesRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  playerIds: " + playerIds +
				"\n  pageIndex: " + pageIndex +
				"\n  memberSize: " + memberSize +
				"\n  passthrough: " + passthrough;
		}
	}
}
