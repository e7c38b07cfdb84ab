/*
 * Sends the attackClan command naming the clan to attack, and passes the decoded reply to an
 * optional callback. The reply carries war state, cell data, fight logs keyed by string, enemy
 * stats and server time. Building the request, decoding the JSON and dispatching the callback
 * follow the same steps as the other command classes, using the Exchange flow.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_attackClan : Cmd
	{
		public class Request : CmdRequest
		{
			public class Parameters : Cmd.Parameters
			{
				public string attackedClanName;
			}

			public Request.Parameters parameters;

			public override string command
			{
				get { return "attackClan"; }
			}
		}
		
		public class Response : BaseResponse
		{
			public string result;
			public ClanWarState warState;

			public CellDataMatrixModel warCellData;
			public Dictionary<string, ClanWarsFightsLog> warFightsLog;
			public ClanWarEnemyStats warStats;
			public DateTime serverTime;
		}
		
		public Action<Response> OnResponse;
		
		public Cmd_attackClan(Cmd_attackClan.Request.Parameters args)
		{
			var request = new Cmd_attackClan.Request();
			request.parameters = args;
			BuildRequest(request);
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}
		
		protected override object BuildResponse(string response)
		{
			return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}

		protected override void HandleResponse()
		{
			// With no callback assigned the reply is dropped; the cast throws if the inherited
			// response is a non-null object of another type.
			if (null != OnResponse) OnResponse((Response) response);
		}
	}
}
