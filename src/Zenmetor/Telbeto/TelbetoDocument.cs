using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// A document kept on the server for its owner: its id, its tags and its bytes.
	/// </summary>
	public class TelbetoDocument
	{
		public TelbetoDocument()
		{
		}

		public string documentId
		{
			get;
			set;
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

		public byte[] document
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "    documentId: " + documentId + "\n" +
				"    ownerType: " + ownerType + "\n" +
				"    ownerId: " + ownerId + "\n" +
				"    tags: " + (tags != null ? string.Join(", ", tags.ToArray()) : "null") + "\n" +
				"    document: " + (document != null ? document.Length + " bytes" : "null");
		}
	}
}
