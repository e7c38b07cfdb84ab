/*
 * Asks for the documents of one owner, named by ownerType and ownerId, filtered by a list of tags.
 * The caller's tag list is stored by reference, not copied.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for the documents of an owner that carry the given tags.
	/// </summary>
	public class GetDocumentsRequest : AbstractTelbetoMessage
	{
		public GetDocumentsRequest(DocumentOwnerType ownerType, string ownerId, List<string> tags)
		{
			this.ownerType = ownerType;
			this.ownerId = ownerId;
			this.tags = tags;
			this.passthrough = null;
		}

		public GetDocumentsRequest()
		{
		}

		public DocumentOwnerType ownerType
		{
			get;
			set;
		}

		public string ownerId
		{
			get;
			set;
		}

		public List<string> tags
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetDocumentsRequest: " +
				"\n  ownerType: " + ownerType +
				"\n  ownerId: " + ownerId +
				"\n  tags: " + tags +
				"\n  passthrough: " + passthrough;
		}
	}
}
