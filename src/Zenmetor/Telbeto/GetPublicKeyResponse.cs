using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response holding the server's public key in p.
	/// </summary>
	public class GetPublicKeyResponse : AbstractTelbetoResponseMessage
	{
		public GetPublicKeyResponse()
		{
		}

		public new PublicKeyStatus status
		{
			get;
			set;
		}

		public string p
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetPublicKeyResponse: " +
				"\n  status: " + status +
				"\n  p: " + p +
				"\n  " + StatusToString();
		}
	}
}
