/*
 * Sends "finishChallengeDuel" with a MissionResult and gives OnResponse a Response holding reward
 * data, a mail id and a list of dropped store item ids. It overrides
 * IsPlayStateSynchronizationRequired to return false. Otherwise the constructor, BuildResponse and
 * HandleResponse follow the usual wrap, decode, cast and notify path.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_finishChallengeDuel : Cmd
	{
		public Action<Cmd_finishChallengeDuel.Response> OnResponse;
		public Cmd_finishChallengeDuel(Cmd_finishChallengeDuel.Request.Parameters args)
		{
			Cmd_finishChallengeDuel.Request request_tmp = new Cmd_finishChallengeDuel.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}
		protected override bool IsPlayStateSynchronizationRequired()
		{
			return false;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_finishChallengeDuel.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_finishChallengeDuel.Response)this.response);
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "finishChallengeDuel";
				}
			}
			public Cmd_finishChallengeDuel.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				public MissionResult result;
			}
		}

		public class Response : BaseResponse
		{
			public RewardData reward;
			public string mailId;
			/// <summary>
			/// Reference fields such as this list are null when not set, so check them before use.
			/// </summary>
			public List<string> dropped_store_items;
		}
	}
}
