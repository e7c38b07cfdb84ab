/*
 * Sends "clanContributeCurrency" in the Exchange flow with a currency type and a long cxpToGain.
 * It decodes the reply into a Response holding a ContributionResult and serverTime. HandleResponse
 * passes that decoded reply to OnResponse. No default-response override exists, so no locally
 * built reply is ever produced here.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_clanContributeCurrency : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_clanContributeCurrency(Request.Parameters args)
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

		protected override void HandleResponse()					{ if (OnResponse != null) OnResponse((Response)response); }

		public class Request : CmdRequest
		{
			public Parameters parameters;			

			public override string command { get { return "clanContributeCurrency"; } }

			public class Parameters : Cmd.Parameters
			{
				public string currencyType;
				/// <summary>
				/// A long, so large values are not truncated to 32 bits before sending.
				/// </summary>
				public long cxpToGain;
			}
		}

		public class Response : BaseResponse
		{
			public ContributionResult contributionResult;
			public DateTime serverTime;
		}
	}
}
