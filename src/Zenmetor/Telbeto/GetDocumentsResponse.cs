/*
 * Holds the list of TelbetoDocument items a reply returns, together with the status text from the
 * base class.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response holding the documents found.
	/// </summary>
	public class GetDocumentsResponse : AbstractTelbetoResponseMessage
	{
		public GetDocumentsResponse()
		{
		}

		public List<TelbetoDocument> documents
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetDocumentsResponse: " +
				"\n  documents: " + documents +
				"\n  " + StatusToString();
		}
	}
}
