using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request to open a session of the newer protocol; s is the session key, encrypted with the server's public key.
	/// </summary>
	public class NewSessionRequest : AbstractTelbetoMessage
	{
		public NewSessionRequest(string clientSdkVersion, string s)
		{
			this.clientSdkVersion = clientSdkVersion;
			this.s = s;
			this.passthrough = null;
		}

		public NewSessionRequest()
		{
		}

		public string clientSdkVersion
		{
			get;
			set;
		}

		public string s
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "NewSessionRequest: " +
				"\n  clientSdkVersion: " + clientSdkVersion +
				"\n  s: " + s +
				"\n  passthrough: " + passthrough;
		}
	}
}
