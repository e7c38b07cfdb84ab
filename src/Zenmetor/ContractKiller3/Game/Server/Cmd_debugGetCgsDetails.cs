/*
 * Sends "debugGetCGSDetails" with no inputs and passes back a Response holding a single string.
 * Unlike most commands, it builds its own Request with an already created empty Parameters. It
 * also returns false from IsPlayStateSynchronizationRequired and supplies a localized status
 * message.
 */
using System;
using Zenmetor.JSON;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_debugGetCgsDetails : Cmd
	{
		public Action<Cmd_debugGetCgsDetails.Response> OnResponse;
		public Cmd_debugGetCgsDetails()
		{
			BuildRequest(new Cmd_debugGetCgsDetails.Request());
		}
		protected override bool IsPlayStateSynchronizationRequired()
		{
			return false;
		}
		public override string GetStatusMessage()
		{
			// The first argument is a context for the localized text, and the second is its ID.
			return Strings.GetParticularString("Message when game is trying to get current CMRS.", "LID_ACQUIRING_CMRS_INFO");
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Question;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_debugGetCgsDetails.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_debugGetCgsDetails.Response)this.response);
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "debugGetCGSDetails";
				}
			}
			/// <summary>
			/// This is created here so parameters is non-null even though no caller fills it.
			/// </summary>
			public Cmd_debugGetCgsDetails.Request.Parameters parameters = new Cmd_debugGetCgsDetails.Request.Parameters();
			public class Parameters : Cmd.Parameters
			{
			}
		}

		public class Response : BaseResponse
		{
			public string busLink;
		}
	}
}
