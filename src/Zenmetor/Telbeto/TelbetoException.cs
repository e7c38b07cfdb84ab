using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Thrown by the client's own code; it carries the exception that caused it, which is the one
	/// logged.
	/// </summary>
	public class TelbetoException : Exception
	{
		public Exception exception;

		public TelbetoException(Exception exception) : base(exception.Message, exception)
		{
			this.exception = exception;
		}
	}
}
