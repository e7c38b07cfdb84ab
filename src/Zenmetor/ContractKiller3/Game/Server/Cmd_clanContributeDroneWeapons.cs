/*
 * Sends the "clanContributeDroneWeapons" command carrying a list of drone weapon contributions and
 * hands the decoded reply to a listener. The constructor wraps the caller's parameters in a
 * Request and passes it to BuildRequest. A reply string is decoded by BuildResponse into a
 * Response, which HandleResponse casts and forwards to OnResponse.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_clanContributeDroneWeapons : Cmd
	{
		/// <summary>
		/// If this is left null, the reply is still decoded but no one is told of it.
		/// </summary>
		public Action<Cmd_clanContributeDroneWeapons.Response> OnResponse;
		public Cmd_clanContributeDroneWeapons(Cmd_clanContributeDroneWeapons.Request.Parameters args)
		{
			Cmd_clanContributeDroneWeapons.Request request_tmp = new Cmd_clanContributeDroneWeapons.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_clanContributeDroneWeapons.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_clanContributeDroneWeapons.Response)this.response);
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "clanContributeDroneWeapons";
				}
			}
			public Cmd_clanContributeDroneWeapons.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				public List<ClanContributionDroneWeaponData> weapons;
			}
		}

		public class Response : BaseResponse
		{
			public ContributionResult contributionResult;
			public DateTime serverTime;
		}
	}
}
