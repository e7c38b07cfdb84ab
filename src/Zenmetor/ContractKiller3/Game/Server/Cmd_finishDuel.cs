/*
 * Sends "finishDuel" with a MissionResult and a video-offer flag. OnResponse receives a Response
 * with reward data, dropped store item ids, a mail id and the server time.
 * IsPlayStateSynchronizationRequired is overridden to return false. The request is wrapped at
 * construction, and the reply is decoded and cast before the listener runs.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_finishDuel : Cmd
	{
		public Action<Cmd_finishDuel.Response> OnResponse;
		public Cmd_finishDuel(Cmd_finishDuel.Request.Parameters args)
		{
			Cmd_finishDuel.Request request_tmp = new Cmd_finishDuel.Request();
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
			return JSONCodec.Decode<Cmd_finishDuel.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				// This call is skipped when OnResponse is null, and the decoded Response is then
				// not passed anywhere.
				this.OnResponse((Cmd_finishDuel.Response)this.response);
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "finishDuel";
				}
			}
			public Cmd_finishDuel.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				public MissionResult result;
				public bool isOfferVideoAvailaible;
			}
		}

		public class Response : BaseResponse
		{
			public RewardData reward;
			public List<string> dropped_store_items;
			public string mailId;
			public DateTime serverTime;
		}
	}
}
