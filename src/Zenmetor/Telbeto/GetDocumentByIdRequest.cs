/*
 * Asks for a single stored document by its documentId. That id is the only field besides the base
 * class's passthrough, which the constructor sets to null.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for one stored document by id.
	/// </summary>
	public class GetDocumentByIdRequest : AbstractTelbetoMessage
	{
		public GetDocumentByIdRequest(string documentId)
		{
			this.documentId = documentId;
			this.passthrough = null;
		}

		public GetDocumentByIdRequest()
		{
		}

		public string documentId
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetDocumentByIdRequest: " +
				"\n  documentId: " + documentId +
				"\n  passthrough: " + passthrough;
		}
	}
}
