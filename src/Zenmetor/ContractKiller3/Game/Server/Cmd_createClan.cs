/*
 * Sends "createClan" with the new clan's name, texts, entry limits and join type. OnResponse
 * receives a Response with a status, the clan's state and a creation time. The constructor stores
 * the caller's Parameters in a Request. BuildResponse decodes the reply, and HandleResponse casts
 * and forwards it.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_createClan : Cmd
	{
		public Action<Cmd_createClan.Response> OnResponse;
		public Cmd_createClan(Cmd_createClan.Request.Parameters args)
		{
			Cmd_createClan.Request request_tmp = new Cmd_createClan.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_createClan.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_createClan.Response)this.response);
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "createClan";
				}
			}
			public Cmd_createClan.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				public string name;
				public string description;
				public string ann;
				public int minLevel;
				public long minVP;
				public ClanState.JoinType joinType;
			}
		}

		public class Response : BaseResponse
		{
			public Cmd_createClan.Status status;
			public ClanState state;
			public long creation_time;
		}
		/// <summary>
		/// Members number 0 to 7 in declaration order, so Success is 0 and a status field that is
		/// never assigned reads as Success.
		/// </summary>
		public enum Status  {
			Success,
			ClanNameExist,
			InvalidName,
			InvalidDescription,
			InvalidLevelRestriction,
			InvalidVPRestriction,
			haveAClanAlready,
			notEnoughCurrency,
		}
	}
}
