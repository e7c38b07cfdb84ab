/*
 * Holds the GroupAttribute entries a reply carries, with ToString appending the base class's
 * status text. The list is null until set.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response holding the attributes asked for.
	/// </summary>
	public class GetGroupAttributesResponse : AbstractTelbetoResponseMessage
	{
		public GetGroupAttributesResponse()
		{
		}

		public List<GroupAttribute> attributes
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetGroupAttributesResponse: " +
				"\n  attributes: " + attributes +
				"\n  " + StatusToString();
		}
	}
}
