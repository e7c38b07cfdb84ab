using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the get currencies request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class GetCurrenciesMessage : TelbetoMessage<GetCurrenciesRequest, GetCurrenciesResponse>
	{
		public delegate void OnResponse(GetCurrenciesMessage getCurrenciesMessage);

		public GetCurrenciesMessage.OnResponse onResponse;

		public GetCurrenciesMessage() : this(new GetCurrenciesRequest())
		{
		}

		public GetCurrenciesMessage(GetCurrenciesRequest req) : base(req)
		{
		}

		public void Send(GetCurrenciesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(GetCurrenciesMessage.OnResponse deleg, float timeout)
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
