/*
 * Sends "craftItem" for a single item id and reports a result string to OnResponse. Replies arrive
 * in one of two ways: decoded from server text through BuildResponse and HandleResponse, or as a
 * locally built Response with result "OK" from HandleDefaultResponse.
 */
using System;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_craftItem : Cmd
	{
		public Action<Cmd_craftItem.Response> OnResponse;
		public Cmd_craftItem(Cmd_craftItem.Request.Parameters args)
		{
			Cmd_craftItem.Request request_tmp = new Cmd_craftItem.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_craftItem.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_craftItem.Response)this.response);
			}
		}
		protected override void HandleDefaultResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse(new Cmd_craftItem.Response{ result = "OK" });
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "craftItem";
				}
			}
			public Cmd_craftItem.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				/// <summary>
				/// The id is stored as given, including null, since the class only passes
				/// Parameters along.
				/// </summary>
				public string itemId;
			}
		}

		public class Response : BaseResponse
		{
			public string result;
		}
	}
}
