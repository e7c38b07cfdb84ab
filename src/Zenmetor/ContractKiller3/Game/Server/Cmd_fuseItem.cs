/*
 * Sends "fuseItem" naming a target item and inventory index, a list of items to fuse, a currency
 * and a conversion flag, and reports a result string to OnResponse. Replies either pass through
 * BuildResponse and HandleResponse, or are replaced by a locally built Response with result "OK"
 * in HandleDefaultResponse.
 */
using System;
using System.Collections.Generic;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_fuseItem : Cmd
	{
		public Action<Cmd_fuseItem.Response> OnResponse;
		public Cmd_fuseItem(Cmd_fuseItem.Request.Parameters args)
		{
			Cmd_fuseItem.Request request_tmp = new Cmd_fuseItem.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_fuseItem.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_fuseItem.Response)this.response);
			}
		}
		protected override void HandleDefaultResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse(new Cmd_fuseItem.Response{ result = "OK" });
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "fuseItem";
				}
			}
			public Cmd_fuseItem.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				public string itemId;
				public int itemInventoryIndex;
				/// <summary>
				/// The Request holds this list by reference, so edits made after construction show
				/// up in it.
				/// </summary>
				public List<FuseItemData> items;
				public string currency;
				public bool withConversion;
			}
		}

		public class Response : BaseResponse
		{
			public string result;
		}
	}
}
