using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Sent by the server in place of a reply when a request repeats a transaction it already has.
	/// </summary>
	public class ErrorResponse : AbstractTelbetoMessage
	{
		public ErrorResponse()
		{
		}

		public override string ToString()
		{
			return "ErrorResponse: " +
				"\n  passthrough: " + passthrough;
		}
	}
}
