/*
 * Wraps the "buySupportDroneWeapon" purchase in the Directive flow. The constructor copies the
 * caller's item id, currency type, amount and conversion flag into a Request and passes it to
 * BuildRequest. The JSON reply is decoded into a Response, and otherwise a synthesized Response
 * with result "OK" is used. Either one goes to OnResponse when a callback is set.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buySupportDroneWeapon : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_buySupportDroneWeapon(Request.Parameters args)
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
			// This is the client-built outcome; it does not carry any text from the server.
			if (OnResponse != null) OnResponse(new Response{result = "OK"}); 
		}



		public class Request : CmdRequest
		{
			public Parameters parameters;			

			public override string command { get { return "buySupportDroneWeapon"; } }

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
