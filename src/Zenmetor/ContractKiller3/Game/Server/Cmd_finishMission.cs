/*
 * Sends "finishMission" with a MissionResult and a video-offer flag. OnResponse receives a
 * Response with a win flag, a reward id, dropped store item ids and the server time. Its flow is
 * Question, unlike the duel-finishing commands, and it also returns false from
 * IsPlayStateSynchronizationRequired. The request is wrapped at construction, and the reply is
 * decoded and cast for the listener.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_finishMission : Cmd
	{
		public Action<Cmd_finishMission.Response> OnResponse;
		public Cmd_finishMission(Cmd_finishMission.Request.Parameters args)
		{
			Cmd_finishMission.Request request_tmp = new Cmd_finishMission.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Question;
		}
		protected override bool IsPlayStateSynchronizationRequired()
		{
			return false;
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_finishMission.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_finishMission.Response)this.response);
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "finishMission";
				}
			}
			public Cmd_finishMission.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				public MissionResult result;
				public bool isOfferVideoAvailaible;
			}
		}

		public class Response : BaseResponse
		{
			/// <summary>
			/// This is a bool, so it reads false both for a loss and for an unset value.
			/// </summary>
			public bool win;
			public string rewardId;
			public List<string> dropped_store_items;
			public DateTime serverTime;
		}
	}
}
