/*
 * Wraps the "acceptClanJoinRequest" server command in the Exchange flow. The constructor puts the
 * caller's requestId and playerId into a Request and passes it to BuildRequest. The reply text is
 * decoded into a Response, and HandleResponse passes it to OnResponse. The Status enum reports
 * whether the join went through, and if not, why.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class Cmd_acceptClanJoinRequest : Cmd
	{
		public Action<Response> OnResponse;

		public Cmd_acceptClanJoinRequest(Request.Parameters args)
		{
			var request = new Request();
			request.parameters = args;
			BuildRequest(request);
		}

		protected override CmdFlow GetFlow() { return CmdFlow.Exchange;}

		protected override object BuildResponse(string response)
		{
			return Zenmetor.JSON.JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}

		/// <summary>
		/// If no OnResponse callback is attached, the reply is dropped. The cast expects response
		/// to hold the Response object that BuildResponse produced.
		/// </summary>
		protected override void HandleResponse()					{ if (OnResponse != null) OnResponse((Response)response); }


		public enum Status
		{
			Success,
			AlreadyInClan,
			ClanIsFull,
			ClanWarNotEnded,
			LeaveTimeNotExpired
		}
		public class Request : CmdRequest
		{
			public Parameters parameters;

			public override string command { get { return "acceptClanJoinRequest"; } }

			public class Parameters : Cmd.Parameters
			{
				public string requestId;
				public string playerId;
			}
		}
		public class Response : BaseResponse
		{
			public Status status;
			public Model.ClanMemberState member;
			/// <summary>
			/// Read together with Status, this holds the time carried in the reply for the
			/// leave-clan lock.
			/// </summary>
			public DateTime lockTimeByLeaveClan;
		}
	}
}
