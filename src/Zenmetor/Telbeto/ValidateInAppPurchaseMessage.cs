using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the validate in app purchase request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class ValidateInAppPurchaseMessage : TelbetoMessage<ValidateInAppPurchaseRequest, ValidateInAppPurchaseResponse>
	{
		public delegate void OnResponse(ValidateInAppPurchaseMessage validateInAppPurchaseMessage);

		public ValidateInAppPurchaseMessage.OnResponse onResponse;

		public ValidateInAppPurchaseMessage(string receipt) : this(new ValidateInAppPurchaseRequest(receipt))
		{
		}

		public ValidateInAppPurchaseMessage(ValidateInAppPurchaseRequest req) : base(req)
		{
		}

		public void Send(ValidateInAppPurchaseMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(ValidateInAppPurchaseMessage.OnResponse deleg, float timeout)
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
