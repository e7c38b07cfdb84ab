using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to storing a document by id.
	/// </summary>
	public class SetDocumentByIdResponse : AbstractTelbetoResponseMessage
	{
		public SetDocumentByIdResponse()
		{
		}

		public override string ToString()
		{
			return "SetDocumentByIdResponse: " +
				"\n  " + StatusToString();
		}
	}
}
