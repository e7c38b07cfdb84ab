/*
 * Asks for one page of the sending player's own member attributes in a group, so no player ids are
 * sent. pageIndex and attributeSize go out unchanged, with no range check here.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for a page of every member attribute of this player in a group.
	/// </summary>
	public class GetAllMyGroupMemberAttributesRequest : AbstractTelbetoMessage
	{
		public GetAllMyGroupMemberAttributesRequest(string groupName, string groupType, int pageIndex, int attributeSize)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.pageIndex = pageIndex;
			this.attributeSize = attributeSize;
			this.passthrough = null;
		}

		/// <summary>
		/// Leaves both ints at 0 and both strings null, the state a serializer starts from before
		/// it fills in properties.
		/// </summary>
		public GetAllMyGroupMemberAttributesRequest()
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

		public int pageIndex
		{
			get;
			set;
		}

		public int attributeSize
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetAllMyGroupMemberAttributesRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  pageIndex: " + pageIndex +
				"\n  attributeSize: " + attributeSize +
				"\n  passthrough: " + passthrough;
		}
	}
}
