/*
 * Sends the parameterless "checkForPrizes" Directive command and decodes the reply into a Response
 * holding a list of RewardEventBody entries. HandleResponse forwards that decoded reply to
 * OnResponse. HandleDefaultResponse forwards a Response with an empty list instead.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_checkForPrizes : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_checkForPrizes(Request.Parameters args)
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
			// An empty list rather than null lets listeners iterate rewards without a null check
			// on this path.
			if (OnResponse != null) OnResponse(new Response { rewards = new System.Collections.Generic.List<RewardEventBody>() }); 
		}



		public class Request : CmdRequest
		{
			public Parameters parameters;			

			public override string command { get { return "checkForPrizes"; } }

			public class Parameters : Cmd.Parameters
			{
			}
		}
		public class Response : BaseResponse
		{
			/// <summary>
			/// On the decoded path, this is whatever the reply contained; this class does not
			/// replace a missing list.
			/// </summary>
			public System.Collections.Generic.List<RewardEventBody> rewards;
		}
	}
}
