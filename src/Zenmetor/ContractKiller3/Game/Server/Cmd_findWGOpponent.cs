/*
 * Sends "findWGOpponent" with empty base parameters and signals completion through a parameterless
 * OnResponse. BuildResponse ignores the reply text and returns an empty Response, so nothing from
 * the server reaches the listener.
 */
using System;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server {
	public class Cmd_findWGOpponent : Cmd
	{
		public Action OnResponse;
		public Cmd_findWGOpponent()
		{
			BuildRequest(new Cmd_findWGOpponent.Request());
		}
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Question;
		}
		protected override object BuildResponse(string response)
		{
			return new Cmd_findWGOpponent.Response();
		}
		protected override void HandleResponse()
		{
			if (this.OnResponse != null)
			{
				this.OnResponse();
			}
		}
		public class Request : CmdRequest
		{
			public override string command
			{
				get
				{
					return "findWGOpponent";
				}
			}
			public Cmd.Parameters parameters = new Cmd.Parameters();
		}

		public class Response : BaseResponse
		{
		}
	}
}
