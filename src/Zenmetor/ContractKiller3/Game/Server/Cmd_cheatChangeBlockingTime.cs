/*
 * Issues "cheatChangeBlockingTime" as a Directive command whose only parameter is a count of
 * seconds, and returns true from IsPlayStateSynchronizationRequired. OnResponse receives the
 * decoded reply, or a synthesized Response with result "OK" via HandleDefaultResponse.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_cheatChangeBlockingTime : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_cheatChangeBlockingTime(Request.Parameters args)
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

			public override string command { get { return "cheatChangeBlockingTime"; } }

			public class Parameters : Cmd.Parameters
			{
				/// <summary>
				/// A plain int sent as is, so zero or negative values are not rejected here.
				/// </summary>
				public int seconds;
			}
		}
		public class Response : BaseResponse
		{
			public string result;
		}
	}
}
