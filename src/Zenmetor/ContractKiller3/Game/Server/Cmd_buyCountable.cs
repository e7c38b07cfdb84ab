/*
 * Wraps the "buyCountable" purchase as a Directive command. The constructor builds the Request
 * from item, currency, amount and conversion values. The reply is decoded from JSON into a
 * Response with a single result string. OnResponse receives either that decoded reply or, from
 * HandleDefaultResponse, a client-made Response with result "OK".
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyCountable : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_buyCountable(Request.Parameters args)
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

			public override string command { get { return "buyCountable"; } }

			public class Parameters : Cmd.Parameters
			{
				public string itemId;
				/// <summary>
				/// Sent as given; this class does not check the string against any list of
				/// currencies.
				/// </summary>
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
