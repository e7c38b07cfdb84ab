/*
 * Sends "FBLogin" carrying a FacebookPlayer and reports a result string to OnResponse. The
 * constructor stores the caller's Parameters in a Request for BuildRequest. BuildResponse decodes
 * the reply text, and HandleResponse casts it to Response.
 */
using System;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_fbLogin : Cmd
	{
		public Action<Cmd_fbLogin.Response> OnResponse;
		public Cmd_fbLogin(Cmd_fbLogin.Request.Parameters args)
		{
			Cmd_fbLogin.Request request_tmp = new Cmd_fbLogin.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_fbLogin.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_fbLogin.Response)this.response);
			}
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Question;
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					// This string is spelled differently from the class name, and it, not the
					// class name, is the command reported.
					return "FBLogin";
				}
			}
			public Cmd_fbLogin.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				public FacebookPlayer player;
			}
		}

		public class Response : BaseResponse
		{
			public string result;
		}
	}
}
