using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the apply currency delta request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class ApplyCurrencyDeltaMessage : TelbetoMessage<ApplyCurrencyDeltaRequest, ApplyCurrencyDeltaResponse>
	{
		public delegate void OnResponse(ApplyCurrencyDeltaMessage applyCurrencyDeltaMessage);

		public ApplyCurrencyDeltaMessage.OnResponse onResponse;

		public ApplyCurrencyDeltaMessage(int currencyType, int delta) : this(new ApplyCurrencyDeltaRequest(currencyType, delta))
		{
		}

		public ApplyCurrencyDeltaMessage(ApplyCurrencyDeltaRequest req) : base(req)
		{
		}

		public void Send(ApplyCurrencyDeltaMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(ApplyCurrencyDeltaMessage.OnResponse deleg, float timeout)
		{
			this.onResponse = deleg;
			base.Send(timeout);
		}

		protected override void CompleteRequest()
		{
			base.CompleteRequest();
			if (this.onResponse != null)
			{
				this.onResponse(this);
			}
		}
	}
}
