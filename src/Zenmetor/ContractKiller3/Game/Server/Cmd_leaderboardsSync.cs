using System;
using System.Collections.Generic;

using Zenmetor.JSON;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Question command gets leaderboard data from server
	/// </summary>
	public class Cmd_leaderboardsSync : Cmd
	{
		/// <summary>
		/// Request description
		/// </summary>
		public class Request : CmdRequest
		{
			/// <summary>
			/// Request parameters - are the same as for all queries --> Parameters class definition in <see cref="Cmd"/>
			/// </summary>
			public Parameters parameters;

			/// <summary>
			/// Command name getter
			/// </summary>
			public override string command { get { return "leaderboardsSync"; } }

			/// <summary>
			/// Parameters class
			/// </summary>
			public class Parameters : Cmd.Parameters
			{

			}
		}

		/// <summary>
		/// Response for leaderboards
		/// </summary>
		public class Response : BaseResponse
		{
			/// <summary>
			/// Returns last leaderboard sync date
			/// </summary>
			public DateTime lastLeaderboardSync;

			/// <summary>
			/// Returns info about active leaderboards
			/// </summary>
			public List<LeaderboardInfo> activeLeaderboards;

			/// <summary>
			/// Server date and time when leaderboards were updated
			/// </summary>
			public DateTime serverTime;

			/// <summary>
			/// Name of leaderboard for sending for Last event bracket position for player
			/// </summary>
			public string currentEventBracketLeaderboardNameForSend;

			/// <summary>
			/// Name of seasonEngagad attribut
			/// </summary>
			public string seasonEngaged;
		}

		// events ---------------------------------------------------------------------------------

		/// <summary>
		/// Success response handler for the query
		/// </summary>
		public Action<Response> OnResponse;

		// operations -----------------------------------------------------------------------------

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name='args'>
		/// Arguments for creating command
		/// </param>
		public Cmd_leaderboardsSync(
			Request.Parameters args)
		{
			// Parameters carry only the common fields.
			Request request = new Request();
			request.parameters = args;

			// Build runs after parameters is assigned.
			this.BuildRequest(request);
		}

		// implementation -------------------------------------------------------------------------
		protected override CmdFlow GetFlow()
		{
			// Question flow: the data comes from the server reply.
			return CmdFlow.Question;
		}

		protected override object BuildResponse(string response)
		{
			// DateTime fields depend on the decoder's date parsing; both times come from the
			// server clock, not the device.
			return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		}

		protected override void HandleResponse()
		{
			// With no subscriber the synced leaderboard data is dropped.
			if (this.OnResponse != null)
				this.OnResponse(
					(Response)this.response);
		}
	}
}
