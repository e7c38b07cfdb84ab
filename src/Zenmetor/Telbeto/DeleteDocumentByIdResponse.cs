/*
 * Response to a document deletion by id; it has no fields of its own, so StatusToString alone
 * reports the outcome.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a document deletion.
	/// </summary>
	public class DeleteDocumentByIdResponse : AbstractTelbetoResponseMessage
	{
		public DeleteDocumentByIdResponse()
		{
		}

		public override string ToString()
		{
			return "DeleteDocumentByIdResponse: " +
				"\n  " + StatusToString();
		}
	}
}
