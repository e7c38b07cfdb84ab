/*
 * Holds the time value a server reply carries, with the base status text added by ToString.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response holding the server's current time.
	/// </summary>
	public class GetCurrentUTCTimeResponse : AbstractTelbetoResponseMessage
	{
		public GetCurrentUTCTimeResponse()
		{
		}

		public DateTime time
		{
			get;
			set;
		}

		public override string ToString()
		{
			// time prints in the current culture's date format.
			return "GetCurrentUTCTimeResponse: " +
				"\n  time: " + time +
				"\n  " + StatusToString();
		}
	}
}
