using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Wraps the set currencies request: sends it and calls onResponse once the reply, a timeout or a
	/// cancel completes it.
	/// </summary>
	public class SetCurrenciesMessage : TelbetoMessage<SetCurrenciesRequest, SetCurrenciesResponse>
	{
		public delegate void OnResponse(SetCurrenciesMessage setCurrenciesMessage);

		public SetCurrenciesMessage.OnResponse onResponse;

		public SetCurrenciesMessage(List<Currency> currencies) : this(new SetCurrenciesRequest(currencies))
		{
		}

		public SetCurrenciesMessage(SetCurrenciesRequest req) : base(req)
		{
		}

		public void Send(SetCurrenciesMessage.OnResponse deleg)
		{
			this.onResponse = deleg;
			base.Send();
		}

		public void Send(SetCurrenciesMessage.OnResponse deleg, float timeout)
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
