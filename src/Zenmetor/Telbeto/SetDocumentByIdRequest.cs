/*
 * Stores raw bytes as a document under documentId, along with a list of tags. The byte array is
 * kept by reference, so changes to it before sending change what is sent.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to store a document under the given id.
	/// </summary>
	public class SetDocumentByIdRequest : AbstractTelbetoMessage
	{
		public SetDocumentByIdRequest(byte[] document, List<string> tags, string documentId)
		{
			this.document = document;
			this.tags = tags;
			this.documentId = documentId;
			this.passthrough = null;
		}

		public SetDocumentByIdRequest()
		{
		}

		public byte[] document
		{
			get;
			set;
		}

		public List<string> tags
		{
			get;
			set;
		}

		public string documentId
		{
			get;
			set;
		}

		public override string ToString()
		{
			// document prints as System.Byte[], not as its contents.
			return "SetDocumentByIdRequest: " +
				"\n  document: " + document +
				"\n  tags: " + tags +
				"\n  documentId: " + documentId +
				"\n  passthrough: " + passthrough;
		}
	}
}
