/*
 * Sends the parameterless "contributionDailyLimitReset" command and gives OnResponse a Response
 * with a success flag and the server time. The constructor wraps the given Parameters in a
 * Request. BuildResponse decodes the reply text, and HandleResponse casts it and calls the
 * listener if one is set.
 */
using System;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_contributionDailyLimitReset : Cmd
	{
		public Action<Cmd_contributionDailyLimitReset.Response> OnResponse;
		public Cmd_contributionDailyLimitReset(Cmd_contributionDailyLimitReset.Request.Parameters args)
		{
			Cmd_contributionDailyLimitReset.Request request_tmp = new Cmd_contributionDailyLimitReset.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_contributionDailyLimitReset.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_contributionDailyLimitReset.Response)this.response);
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "contributionDailyLimitReset";
				}
			}
			public Cmd_contributionDailyLimitReset.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
			}
		}

		public class Response : BaseResponse
		{
			/// <summary>
			/// This is a bool, so an unset value reads as false, the same as a reported failure.
			/// </summary>
			public bool success;
			public DateTime serverTime;
		}
	}
}
