using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the create wallet receipt request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class CreateWalletReceiptMessage : TelbetoMessage<CreateWalletReceiptRequest, CreateWalletReceiptResponse>
	{
		public delegate void OnResponse(CreateWalletReceiptMessage createWalletReceiptMessage);

		public CreateWalletReceiptMessage.OnResponse onResponse;

		public CreateWalletReceiptMessage(int currencyType, string providerType, string receiptData, ReceiptState initialState) : this(new CreateWalletReceiptRequest(currencyType, providerType, receiptData, initialState))
		{
		}

		public CreateWalletReceiptMessage(CreateWalletReceiptRequest req) : base(req)
		{
		}

		public void Send(CreateWalletReceiptMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(CreateWalletReceiptMessage.OnResponse deleg, float timeout)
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
