/*
 * Sends "FBMessage" carrying one FacebookEDSMessage and delivers a result string to OnResponse.
 * The given Parameters are wrapped in a Request at construction. The reply is decoded by
 * BuildResponse and forwarded by HandleResponse if a listener is attached.
 */
using System;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_fbMessage : Cmd
	{
		public Action<Cmd_fbMessage.Response> OnResponse;
		public Cmd_fbMessage(Cmd_fbMessage.Request.Parameters args)
		{
			Cmd_fbMessage.Request request_tmp = new Cmd_fbMessage.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_fbMessage.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_fbMessage.Response)this.response);
			}
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "FBMessage";
				}
			}
			public Cmd_fbMessage.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				/// <summary>
				/// Each command holds a single message, so several messages need several commands.
				/// </summary>
				public FacebookEDSMessage msg;
			}
		}

		public class Response : BaseResponse
		{
			public string result;
		}
	}
}
