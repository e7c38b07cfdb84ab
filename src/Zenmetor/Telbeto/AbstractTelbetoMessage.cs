using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Base of every message sent to or received from the server. The passthrough is echoed back
	/// by the server, so a reply can be matched to the request that caused it.
	/// </summary>
	public abstract class AbstractTelbetoMessage
	{
		public string passthrough
		{
			get;
			set;
		}
	}
}
