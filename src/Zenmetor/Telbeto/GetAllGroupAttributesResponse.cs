/*
 * Holds the group attributes a reply carries, plus the status text that StatusToString from the
 * base class adds.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response holding every attribute of the group.
	/// </summary>
	public class GetAllGroupAttributesResponse : AbstractTelbetoResponseMessage
	{
		public GetAllGroupAttributesResponse()
		{
		}

		public List<GroupAttribute> attributes
		{
			get;
			set;
		}

		public override string ToString()
		{
			// attributes prints as the List type name, not its items, because List<T> does not
			// override ToString.
			return "GetAllGroupAttributesResponse: " +
				"\n  attributes: " + attributes +
				"\n  " + StatusToString();
		}
	}
}
