using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to store a new document; mode tells what to do with one already there.
	/// </summary>
	public class SetDocumentRequest : AbstractTelbetoMessage
	{
		public SetDocumentRequest(byte[] document, List<string> tags, ExistingDocumentMode mode)
		{
			this.document = document;
			this.tags = tags;
			this.mode = mode;
			this.passthrough = null;
		}

		public SetDocumentRequest()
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

		public ExistingDocumentMode mode
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "SetDocumentRequest: " +
				"\n  document: " + document +
				"\n  tags: " + tags +
				"\n  mode: " + mode +
				"\n  passthrough: " + passthrough;
		}
	}
}
