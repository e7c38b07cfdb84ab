using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Base of every reply: the outcome of the request, and on failure its kind, text and what the
	/// caller should do about it.
	/// </summary>
	public abstract class AbstractTelbetoResponseMessage : AbstractTelbetoMessage
	{
		public TelbetoResponseStatus status
		{
			get;
			set;
		}

		public ErrorType errorType
		{
			get;
			set;
		}

		public string description
		{
			get;
			set;
		}

		public ErrorAction action
		{
			get;
			set;
		}

		public string StatusToString()
		{
			return "status: " + status + "\n" +
				"  errorType: " + errorType + "\n" +
				"  description: " + description + "\n" +
				"  action: " + action + "\n" +
				"  passthrough: " + passthrough;
		}
	}
}
