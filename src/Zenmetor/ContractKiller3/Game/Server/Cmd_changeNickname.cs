/*
 * Asks the server to change the nickname through a Question-flow command whose only parameter is
 * the new nickname. It also returns false from IsPlayStateSynchronizationRequired. The reply is
 * decoded into a Response holding a Code result and suggested names. HandleResponse forwards the
 * decoded reply to OnResponse, and HandleDefaultResponse forwards an empty Response.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_changeNickname : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_changeNickname(Request.Parameters args)
		{
			var request = new Request();
			request.parameters = args;
			BuildRequest(request);
		}
		
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Question;
		}

		protected override bool IsPlayStateSynchronizationRequired()
		{
			return false;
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
			// An empty Response leaves result at its default enum value 0, which is Code.OK.
			// suggestedNames stays null, so listeners must null-check it.
			if (OnResponse != null) OnResponse(new Response()); 
		}


		public class Request : CmdRequest
		{
			public Parameters parameters;			

			public override string command { get { return "changeNickname"; } }

			public class Parameters : Cmd.Parameters
			{
				public string nickname;
			}
		}
		public class Response : BaseResponse
		{
			public Code result;
			public string[] suggestedNames;

			/// <summary>
			/// The default value 0 maps to OK, so reordering these members would change what an
			/// unset result means.
			/// </summary>
			public enum Code
			{
				OK, 
				PLAYER_ALREADY_EXISTS, 
				INVALID_NICKNAME, 
				NOT_ENOUGH_MONEY
			}
		}
	}
}
