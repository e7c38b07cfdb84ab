/*
 * Sends "consumeEnergyItem" naming which countable item type to consume, and delivers a result
 * string to OnResponse. The reply is either decoded from the server text or, through
 * HandleDefaultResponse, synthesized locally as result "OK". Callers fill Parameters before
 * construction, because the constructor stores that object in the Request at once.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_consumeEnergyItem : Cmd
	{
		public Action<Cmd_consumeEnergyItem.Response> OnResponse;
		public Cmd_consumeEnergyItem(Cmd_consumeEnergyItem.Request.Parameters args)
		{
			Cmd_consumeEnergyItem.Request request_tmp = new Cmd_consumeEnergyItem.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_consumeEnergyItem.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_consumeEnergyItem.Response)this.response);
			}
		}
		protected override void HandleDefaultResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse(new Cmd_consumeEnergyItem.Response{ result = "OK" });
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "consumeEnergyItem";
				}
			}
			public Cmd_consumeEnergyItem.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				/// <summary>
				/// An unassigned type holds the enum's zero value, whichever CountableItemType
				/// member that is.
				/// </summary>
				public CountableItemType type;
			}
		}

		public class Response : BaseResponse
		{
			public string result;
		}
	}
}
