/*
 * Sends "FBUpdate" for one fb_id and passes OnResponse a Response holding a list of
 * FacebookEDSMessage objects. The given Parameters go into a Request at construction. The reply is
 * decoded by BuildResponse and cast by HandleResponse.
 */
using System;
using System.Collections.Generic;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_fbUpdate : Cmd
	{
		public Action<Cmd_fbUpdate.Response> OnResponse;
		public Cmd_fbUpdate(Cmd_fbUpdate.Request.Parameters args)
		{
			Cmd_fbUpdate.Request request_tmp = new Cmd_fbUpdate.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_fbUpdate.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_fbUpdate.Response)this.response);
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
					return "FBUpdate";
				}
			}
			public Cmd_fbUpdate.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				public string fb_id;
			}
		}

		public class Response : BaseResponse
		{
			/// <summary>
			/// This is a reference field, so it is null on a Response built without it; check it
			/// before iterating.
			/// </summary>
			public List<FacebookEDSMessage> messages;
		}
	}
}
