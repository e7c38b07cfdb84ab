using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a catalog request.
	/// </summary>
	public class GetCatalogResponse : AbstractTelbetoResponseMessage
	{
		public GetCatalogResponse()
		{
		}

		public override string ToString()
		{
			return "GetCatalogResponse: " +
				"\n  " + StatusToString();
		}
	}
}
