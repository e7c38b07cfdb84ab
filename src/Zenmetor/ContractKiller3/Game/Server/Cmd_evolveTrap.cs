/*
 * Sends "evolveTrap" with an item id, a currency type and amount, and a conversion flag, then
 * reports a result string through OnResponse. The reply is decoded by BuildResponse and forwarded
 * by HandleResponse, or replaced by a locally built "OK" Response in HandleDefaultResponse.
 */
using System;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_evolveTrap : Cmd
	{
		public Action<Cmd_evolveTrap.Response> OnResponse;
		public Cmd_evolveTrap(Cmd_evolveTrap.Request.Parameters args)
		{
			Cmd_evolveTrap.Request request_tmp = new Cmd_evolveTrap.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_evolveTrap.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_evolveTrap.Response)this.response);
			}
		}
		protected override void HandleDefaultResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse(new Cmd_evolveTrap.Response{ result = "OK" });
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "evolveTrap";
				}
			}
			public Cmd_evolveTrap.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				public string itemId;
				public string currencyType;
				/// <summary>
				/// This is a long, so amounts beyond the int range fit, and the value is stored as
				/// given.
				/// </summary>
				public long currencyAmount;
				public bool withConversion;
			}
		}

		public class Response : BaseResponse
		{
			public string result;
		}
	}
}
