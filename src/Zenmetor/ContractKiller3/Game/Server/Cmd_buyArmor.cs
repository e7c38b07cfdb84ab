/*
 * Sends a "buyArmor" purchase as a Directive command made from the caller's item id, currency
 * type, amount and conversion flag. OnResponse receives either the decoded server reply or,
 * through HandleDefaultResponse, a client-built Response whose result is "OK". Both paths do
 * nothing when no callback is set.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyArmor : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_buyArmor(Request.Parameters args)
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

			public override string command { get { return "buyArmor"; } }

			public class Parameters : Cmd.Parameters
			{
				public string itemId;
				public string currencyType;
				/// <summary>
				/// Held as a long, so amounts above the int range still fit.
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
