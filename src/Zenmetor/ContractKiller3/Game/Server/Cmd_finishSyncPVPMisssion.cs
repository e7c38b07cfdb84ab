/*
 * Sends "finishSyncPVPMission" with a MissionResult and a headshot flag. OnResponse receives a
 * Response with a win flag, a reward id, bracket points and the server time. It returns false from
 * IsPlayStateSynchronizationRequired. Otherwise it wraps the request at construction, decodes the
 * reply and casts it for the listener.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_finishSyncPVPMisssion : Cmd
	{
		public Action<Cmd_finishSyncPVPMisssion.Response> OnResponse;
		public Cmd_finishSyncPVPMisssion(Cmd_finishSyncPVPMisssion.Request.Parameters args)
		{
			Cmd_finishSyncPVPMisssion.Request request_tmp = new Cmd_finishSyncPVPMisssion.Request();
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
			return JSONCodec.Decode<Cmd_finishSyncPVPMisssion.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_finishSyncPVPMisssion.Response)this.response);
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					// This string, not the class name with its three s's, is the command reported.
					return "finishSyncPVPMission";
				}
			}
			public Cmd_finishSyncPVPMisssion.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				public MissionResult result;
				public bool isHeadshot;
			}
		}

		public class Response : BaseResponse
		{
			public bool win;
			public string rewardId;
			public int bracketPoints;
			public DateTime serverTime;
		}
	}
}
