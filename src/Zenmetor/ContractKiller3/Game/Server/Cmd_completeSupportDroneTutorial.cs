/*
 * Sends "completeSupportDroneTutorial" with empty parameters and passes a Response to OnResponse.
 * A server reply goes through BuildResponse, which decodes the text, and then HandleResponse,
 * which casts it. HandleDefaultResponse skips decoding and hands over a freshly built Response
 * whose result is "OK". The two paths share only the OnResponse field.
 */
using System;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_completeSupportDroneTutorial : Cmd
	{
		public Action<Cmd_completeSupportDroneTutorial.Response> OnResponse;
		public Cmd_completeSupportDroneTutorial(Cmd_completeSupportDroneTutorial.Request.Parameters args)
		{
			Cmd_completeSupportDroneTutorial.Request request_tmp = new Cmd_completeSupportDroneTutorial.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_completeSupportDroneTutorial.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_completeSupportDroneTutorial.Response)this.response);
			}
		}
		protected override void HandleDefaultResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse(new Cmd_completeSupportDroneTutorial.Response{ result = "OK" });
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "completeSupportDroneTutorial";
				}
			}
			public Cmd_completeSupportDroneTutorial.Request.Parameters parameters;
			/// <summary>
			/// This class is empty, so the request carries no fields of its own beyond whatever
			/// Cmd.Parameters defines.
			/// </summary>
			public class Parameters : Cmd.Parameters
			{
			}
		}

		public class Response : BaseResponse
		{
			public string result;
		}
	}
}
