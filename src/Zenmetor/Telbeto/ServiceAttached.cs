using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Sent by the server when one of its services is attached to this session.
	/// </summary>
	public class ServiceAttached : AbstractTelbetoMessage
	{
		public ServiceAttached()
		{
		}

		public ServiceType serviceType
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "ServiceAttached: " +
				"\n  serviceType: " + serviceType +
				"\n  passthrough: " + passthrough;
		}
	}
}
