/*
 * Sends a "cheat" Directive command carrying a single Cheat value and returns true from
 * IsPlayStateSynchronizationRequired. The decoded reply reaches OnResponse through HandleResponse.
 * HandleDefaultResponse passes a locally built Response with result "OK" instead, and both skip
 * the call when no callback is attached.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_cheat : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_cheat(Request.Parameters args)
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

			public override string command { get { return "cheat"; } }

			public class Parameters : Cmd.Parameters
			{
				/// <summary>
				/// Serialized as whatever the Cheat type holds; this class neither inspects nor
				/// checks it.
				/// </summary>
				public Cheat cheat;
			}
		}
		public class Response : BaseResponse
		{
			public string result;
		}
	}
}
