/*
 * Issues "buyAndRefillChallenges" as a Directive command carrying item id, currency type, amount
 * and conversion flag. A decoded server reply reaches OnResponse through HandleResponse.
 * HandleDefaultResponse instead gives OnResponse a locally built Response with result "OK", so a
 * listener gets the same type on either path.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyAndRefillChallenges : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_buyAndRefillChallenges(Request.Parameters args)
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
			// This reply is built on the client rather than parsed, so result is always "OK" on
			// this path.
			if (OnResponse != null) OnResponse(new Response{result = "OK"}); 
		}



		public class Request : CmdRequest
		{
			public Parameters parameters;			

			public override string command { get { return "buyAndRefillChallenges"; } }

			public class Parameters : Cmd.Parameters
			{
				public string itemId;
				public string currencyType;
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
