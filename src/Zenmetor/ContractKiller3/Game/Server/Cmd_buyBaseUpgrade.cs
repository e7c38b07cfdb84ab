/*
 * Sends "buyBaseUpgrade" in the Exchange flow with the item, currency, amount and conversion flag,
 * and decodes the reply into a Response that carries serverTime. There is no HandleDefaultResponse
 * override here, so OnResponse is only invoked from HandleResponse with the decoded reply.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_buyBaseUpgrade : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_buyBaseUpgrade(Request.Parameters args)
		{
			var request = new Request();
			request.parameters = args;
			BuildRequest(request);
		}
		
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}

		protected override object BuildResponse(string response)
		{
			return Zenmetor.JSON.JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}

		protected override void HandleResponse()
		{
			if (OnResponse != null) OnResponse((Response)response); 
		}



		public class Request : CmdRequest
		{
			public Parameters parameters;			

			public override string command { get { return "buyBaseUpgrade"; } }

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
			/// <summary>
			/// Decoded from the reply as a DateTime, with no conversion applied in this class.
			/// </summary>
			public DateTime serverTime;
		}
	}
}
