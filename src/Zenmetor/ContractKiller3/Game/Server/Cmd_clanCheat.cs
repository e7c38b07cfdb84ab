/*
 * Issues "clanCheat" as a Directive command carrying a single ClanCheat value, and returns true
 * from IsPlayStateSynchronizationRequired. A decoded reply goes to OnResponse via HandleResponse.
 * Otherwise, a client-made Response with result "OK" goes via HandleDefaultResponse, and nothing
 * is called when OnResponse is null.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_clanCheat : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_clanCheat(Request.Parameters args)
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

		protected override bool IsPlayStateSynchronizationRequired()
		{
			return true;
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

			public override string command { get { return "clanCheat"; } }

			public class Parameters : Cmd.Parameters
			{
				/// <summary>
				/// Sent as is inside the parameters; this class does not read or check its
				/// contents.
				/// </summary>
				public ClanCheat cheat;
			}
		}
		public class Response : BaseResponse
		{
			public string result;
		}
	}
}
