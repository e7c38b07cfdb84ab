/*
 * Holds the reply to a member-attribute query as a list of PlayerAndAttributes, with the base
 * class's status appended by ToString.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response holding the members and their attributes.
	/// </summary>
	public class GetAllGroupMemberAttributesResponse : AbstractTelbetoResponseMessage
	{
		public GetAllGroupMemberAttributesResponse()
		{
		}

		/// <summary>
		/// Stays null until set; the parameterless constructor does not create a list.
		/// </summary>
		public List<PlayerAndAttributes> playersAndAttributes
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetAllGroupMemberAttributesResponse: " +
				"\n  playersAndAttributes: " + playersAndAttributes +
				"\n  " + StatusToString();
		}
	}
}
