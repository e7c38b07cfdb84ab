/*
 * Asks for only the named attributes of one group, where GetAllGroupAttributesRequest asks for all
 * of them. The group is identified by the pair groupName and groupType.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for the named attributes of one group.
	/// </summary>
	public class GetGroupAttributesRequest : AbstractTelbetoMessage
	{
		public GetGroupAttributesRequest(string groupName, string groupType, List<string> attributeNames)
		{
			this.groupName = groupName;
			this.groupType = groupType;
			this.attributeNames = attributeNames;
			this.passthrough = null;
		}

		public GetGroupAttributesRequest()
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

		/// <summary>
		/// Held by reference, so the list must stay unchanged until the request has been
		/// serialized.
		/// </summary>
		public List<string> attributeNames
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetGroupAttributesRequest: " +
				"\n  groupName: " + groupName +
				"\n  groupType: " + groupType +
				"\n  attributeNames: " + attributeNames +
				"\n  passthrough: " + passthrough;
		}
	}
}
