using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to delete the documents carrying the given tags.
	/// </summary>
	public class DeleteDocumentsRequest : AbstractTelbetoMessage
	{
		public DeleteDocumentsRequest(List<string> tags)
		{
			this.tags = tags;
			this.passthrough = null;
		}

		public DeleteDocumentsRequest()
		{
		}

		public List<string> tags
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "DeleteDocumentsRequest: " +
				"\n  tags: " + tags +
				"\n  passthrough: " + passthrough;
		}
	}
}
