/*
 * Sends the acceptClanInviteRequest command with a request id and clan name, and passes the
 * decoded reply to an optional callback. The constructor wraps the caller's parameters in a
 * Request and gives it to BuildRequest. BuildResponse decodes the reply text as JSON into
 * Response. HandleResponse casts the inherited response to Response and passes it to OnResponse
 * when one is set.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Accept clan invite
    /// </summary>
	public class Cmd_acceptClanInviteRequest : Cmd
	{		
		public class Request : CmdRequest
        {
			public class Parameters : Cmd.Parameters
			{
				public string requestId;
				public string clanName;
			}

			public Request.Parameters parameters;

			public override string command
			{
				get { return "acceptClanInviteRequest"; }
			}
		}

		/// <summary>
		/// Success is pinned to 0 and each later member takes the next integer, so inserting or
		/// reordering members changes their numeric values.
		/// </summary>
		public enum Status
        {
			Success = 0,
			ClanNoMoreExist,
			ClanIsFull,
			RejectedByStats,
			AlreadyHaveAClan,
			ClanWarNotEnded,
			/// <summary>
			/// Happens in case player trying to join the clan in short time after left the one.
			/// </summary>
			LeaveTimeNotExpired
		}
		public class Response : BaseResponse
        {
			public Status status;
			public ClanState state;
		}
		
		public Action<Response> OnResponse;

		public Cmd_acceptClanInviteRequest(Cmd_acceptClanInviteRequest.Request.Parameters args)
		{
			var request = new Cmd_acceptClanInviteRequest.Request();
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
			if (null != OnResponse) OnResponse((Response) response);
		}
	}
}
