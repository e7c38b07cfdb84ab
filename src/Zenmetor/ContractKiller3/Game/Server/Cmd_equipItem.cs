/*
 * Sends "equipItem" naming an item id and an inventory index, and reports a result string to
 * OnResponse. A reply is decoded through BuildResponse and cast in HandleResponse.
 * HandleDefaultResponse instead gives the listener a locally built Response with result "OK".
 */
using System;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_equipItem : Cmd
	{
		public Action<Cmd_equipItem.Response> OnResponse;
		public Cmd_equipItem(Cmd_equipItem.Request.Parameters args)
		{
			Cmd_equipItem.Request request_tmp = new Cmd_equipItem.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_equipItem.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_equipItem.Response)this.response);
			}
		}
		protected override void HandleDefaultResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse(new Cmd_equipItem.Response{ result = "OK" });
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "equipItem";
				}
			}
			public Cmd_equipItem.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				public string itemId;
				/// <summary>
				/// This int defaults to 0 when left unset, so an unset index and index 0 look the
				/// same.
				/// </summary>
				public int itemInventoryIndex;
			}
		}

		public class Response : BaseResponse
		{
			public string result;
		}
	}
}
