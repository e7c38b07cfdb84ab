/*
 * Issues the "buyBodySkin" Directive command built from the caller's item id, currency type,
 * amount and conversion flag. HandleResponse hands the decoded reply to OnResponse.
 * HandleDefaultResponse instead hands over a fresh Response whose result is "OK", so subscribers
 * get a Response on both paths.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyBodySkin : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_buyBodySkin(Request.Parameters args)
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
			// Only result is set on this path, because Response has no other fields.
			if (OnResponse != null) OnResponse(new Response{result = "OK"}); 
		}



		public class Request : CmdRequest
		{
			public Parameters parameters;			

			public override string command { get { return "buyBodySkin"; } }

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
