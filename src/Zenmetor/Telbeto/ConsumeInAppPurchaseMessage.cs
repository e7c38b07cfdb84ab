using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the consume in app purchase request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class ConsumeInAppPurchaseMessage : TelbetoMessage<ConsumeInAppPurchaseRequest, ConsumeInAppPurchaseResponse>
	{
		public delegate void OnResponse(ConsumeInAppPurchaseMessage consumeInAppPurchaseMessage);

		public ConsumeInAppPurchaseMessage.OnResponse onResponse;

		public ConsumeInAppPurchaseMessage(string receipt) : this(new ConsumeInAppPurchaseRequest(receipt))
		{
		}

		public ConsumeInAppPurchaseMessage(ConsumeInAppPurchaseRequest req) : base(req)
		{
		}

		public void Send(ConsumeInAppPurchaseMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(ConsumeInAppPurchaseMessage.OnResponse deleg, float timeout)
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
