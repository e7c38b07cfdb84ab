/*
 * Holds the id of the document to delete. The full constructor sets it and clears the inherited
 * passthrough, and the empty constructor leaves it null.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to delete one stored document by id.
	/// </summary>
	public class DeleteDocumentByIdRequest : AbstractTelbetoMessage
	{
		public DeleteDocumentByIdRequest(string documentId)
		{
			this.documentId = documentId;
			this.passthrough = null;
		}

		public DeleteDocumentByIdRequest()
		{
		}

		public string documentId
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "DeleteDocumentByIdRequest: " +
				"\n  documentId: " + documentId +
				"\n  passthrough: " + passthrough;
		}
	}
}
