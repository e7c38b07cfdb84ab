using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a new session: the server time t, and whether encryption (e) and compression (c) are allowed.
	/// </summary>
	public class NewSessionResponse : AbstractTelbetoResponseMessage
	{
		public NewSessionResponse()
		{
		}

		public new SessionStatus status
		{
			get;
			set;
		}

		public DateTime t
		{
			get;
			set;
		}

		public bool e
		{
			get;
			set;
		}

		public bool c
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "NewSessionResponse: " +
				"\n  status: " + status +
				"\n  t: " + t +
				"\n  e: " + e +
				"\n  c: " + c +
				"\n  " + StatusToString();
		}
	}
}
