/*
 * Sends "completeDroneTutorial" and reports the outcome through OnResponse as a Response with a
 * single result string. Besides the decoded-reply path through BuildResponse and HandleResponse,
 * HandleDefaultResponse builds a Response locally with result "OK". That way the listener receives
 * a reply without any server text being decoded.
 */
using System;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_completeDroneTutorial : Cmd
	{
		public Action<Cmd_completeDroneTutorial.Response> OnResponse;
		public Cmd_completeDroneTutorial(Cmd_completeDroneTutorial.Request.Parameters args)
		{
			Cmd_completeDroneTutorial.Request request_tmp = new Cmd_completeDroneTutorial.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_completeDroneTutorial.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_completeDroneTutorial.Response)this.response);
			}
		}
		protected override void HandleDefaultResponse()
		{
			if (this.OnResponse != null)
			{
				// The "OK" here is a fixed value, so a listener can't tell it apart from a server
				// reply that also says "OK".
				this.OnResponse(new Cmd_completeDroneTutorial.Response{ result = "OK" });
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "completeDroneTutorial";
				}
			}
			public Cmd_completeDroneTutorial.Request.Parameters parameters;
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
