/*
 * Sends "findOpponent" with an opponent id and a conversion flag. OnResponse receives a Response
 * with opponent stats, duel and bot data, plus locked and banned flags. Unlike the plain pattern,
 * it overrides TimeOut, which reads the limit for this operation from Env.netflow instead of using
 * the base value.
 */
using System;
using Zenmetor.JSON;
using Services;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_findOpponent : Cmd
	{
		public Action<Cmd_findOpponent.Response> OnResponse;
		public Cmd_findOpponent(Cmd_findOpponent.Request.Parameters args)
		{
			Cmd_findOpponent.Request request_tmp = new Cmd_findOpponent.Request();
			request_tmp.parameters = args;
			BuildRequest(request_tmp);
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}
		public override float TimeOut()
		{
			// The timeout is looked up on each call, so it follows whatever netflow holds at that
			// moment.
			return Env.netflow.GetOperationTimeout(OperationCode.RequestFindOpponent);
		}
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Cmd_findOpponent.Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse((Cmd_findOpponent.Response)this.response);
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "findOpponent";
				}
			}
			public Cmd_findOpponent.Request.Parameters parameters;
			public class Parameters : Cmd.Parameters
			{
				public string opponentID;
				public bool withConversion;
			}
		}

		public class Response : BaseResponse
		{
			public OpponentStatsPVP opponentStats;
			public DuelData duelData;
			public bool locked;
			public BotData botData;
			public bool banned;
		}
	}
}
