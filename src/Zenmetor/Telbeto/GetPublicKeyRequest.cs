using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for the server's public key, with which the session key is sent.
	/// </summary>
	public class GetPublicKeyRequest : AbstractTelbetoMessage
	{
		public GetPublicKeyRequest(string clientSdkVersion)
		{
			this.clientSdkVersion = clientSdkVersion;
			this.passthrough = null;
		}

		public GetPublicKeyRequest()
		{
		}

		public string clientSdkVersion
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "GetPublicKeyRequest: " +
				"\n  clientSdkVersion: " + clientSdkVersion +
				"\n  passthrough: " + passthrough;
		}
	}
}
