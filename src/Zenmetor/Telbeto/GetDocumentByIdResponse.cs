/*
 * Holds one TelbetoDocument from a reply, plus the base status that ToString appends. The
 * constructor leaves the document null.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response holding the document asked for.
	/// </summary>
	public class GetDocumentByIdResponse : AbstractTelbetoResponseMessage
	{
		public GetDocumentByIdResponse()
		{
		}

		public TelbetoDocument document
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetDocumentByIdResponse: " +
				"\n  document: " + document +
				"\n  " + StatusToString();
		}
	}
}
