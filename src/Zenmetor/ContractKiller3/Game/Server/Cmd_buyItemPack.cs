/*
 * Sends "buyItemPack" in the Directive flow, with the item id, currency type, long amount and
 * conversion flag taken from the caller's Parameters. The decoded reply goes to OnResponse through
 * HandleResponse. HandleDefaultResponse supplies a locally created Response with result "OK"
 * instead, and both paths skip the call when OnResponse is null.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyItemPack : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_buyItemPack(Request.Parameters args)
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

			public override string command { get { return "buyItemPack"; } }

			public class Parameters : Cmd.Parameters
			{
				public string itemId;
				public string currencyType;
				public long currencyAmount;
				/// <summary>
				/// Sent unchanged with the rest of the parameters; this class does not read it.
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
