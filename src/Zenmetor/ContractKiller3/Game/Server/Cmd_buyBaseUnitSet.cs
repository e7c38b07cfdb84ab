/*
 * Wraps the "buyBaseUnitSet" purchase in the Directive flow. The constructor stores the item,
 * currency, amount and conversion parameters in a Request and registers it with BuildRequest. A
 * decoded reply or a synthesized "OK" Response is then passed to OnResponse by HandleResponse or
 * HandleDefaultResponse respectively.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyBaseUnitSet : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_buyBaseUnitSet(Request.Parameters args)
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
			// Listeners cannot tell this locally made "OK" apart from a server reply whose result
			// text is also "OK".
			if (OnResponse != null) OnResponse(new Response{result = "OK"}); 
		}



		public class Request : CmdRequest
		{
			public Parameters parameters;			

			public override string command { get { return "buyBaseUnitSet"; } }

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
