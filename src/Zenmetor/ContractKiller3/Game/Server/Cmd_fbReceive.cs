/*
 * Sends "fbReceive" with a list of message IDs and a facebookId, and reports a result string to
 * OnResponse. The constructor wraps the Parameters in a Request. BuildResponse decodes the reply
 * text, and HandleResponse casts it before calling the listener.
 */
using System;
using System.Collections.Generic;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_fbReceive : Cmd
	{
		public Action<Cmd_fbReceive.Response> OnResponse;
		public Cmd_fbReceive(Cmd_fbReceive.Request.Parameters args)
		{
			Cmd_fbReceive.Request request_tmp = new Cmd_fbReceive.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_fbReceive.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_fbReceive.Response)this.response);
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
					return "fbReceive";
				}
			}
			public Cmd_fbReceive.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				/// <summary>
				/// The Request holds this list by reference, so changing it after construction
				/// changes what the request holds.
				/// </summary>
				public List<string> messageIDs;
				public string facebookId;
			}
		}

		public class Response : BaseResponse
		{
			public string result;
		}
	}
}
