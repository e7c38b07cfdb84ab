using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a deletion of documents by tags.
	/// </summary>
	public class DeleteDocumentsResponse : AbstractTelbetoResponseMessage
	{
		public DeleteDocumentsResponse()
		{
		}

		public override string ToString()
		{
			return "DeleteDocumentsResponse: " +
				"\n  " + StatusToString();
		}
	}
}
