using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to storing a document.
	/// </summary>
	public class SetDocumentResponse : AbstractTelbetoResponseMessage
	{
		public SetDocumentResponse()
		{
		}

		public override string ToString()
		{
			return "SetDocumentResponse: " +
				"\n  " + StatusToString();
		}
	}
}
