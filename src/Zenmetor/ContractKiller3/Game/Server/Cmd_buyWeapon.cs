/*
 * Sends a "buyWeapon" Directive command built from the caller's item, currency, amount and
 * conversion parameters. OnResponse receives the decoded reply from HandleResponse, or a new
 * Response whose result is "OK" from HandleDefaultResponse. Without a callback, both methods do
 * nothing.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyWeapon : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_buyWeapon(Request.Parameters args)
		{
			var request = new Request();
			request.parameters = args;
			BuildRequest(request);
		}
		
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}

		protected override object BuildResponse(string response)
		{
			return Zenmetor.JSON.JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null) OnResponse((Response)response); 
		}

		protected override void HandleDefaultResponse()
		{
			if (OnResponse != null) OnResponse(new Response{result = "OK"}); 
		}



		public class Request : CmdRequest
		{
			public Parameters parameters;			

			public override string command { get { return "buyWeapon"; } }

			public class Parameters : Cmd.Parameters
			{
				public string itemId;
				public string currencyType;
				public long currencyAmount;
				/// <summary>
				/// Passed through to the server as a bool; no client-side logic here depends on it.
				/// </summary>
				public bool withConversion;
			}
		}
		public class Response : BaseResponse
		{
			public string result;
		}
	}
}
