/*
 * Asks for all attributes of one group, identified by the pair groupName and groupType. No
 * attribute names are sent, in contrast to GetGroupAttributesRequest, which lists them.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for every attribute of a group.
	/// </summary>
	public class GetAllGroupAttributesRequest : AbstractTelbetoMessage
	{
		public GetAllGroupAttributesRequest(string groupName, string groupType)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.passthrough = null;
		}

		public GetAllGroupAttributesRequest()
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
			// A null groupName or groupType prints as empty text, since string concatenation
			// treats null as empty.
			return "GetAllGroupAttributesRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  passthrough: " + passthrough;
		}
	}
}
