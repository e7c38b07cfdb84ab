using System;
using System.Collections.Generic;

using Zenmetor.JSON;
using Zenmetor.Localization;
using Zenmetor.AOps;
using zenmetor.Telbeto;


namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Question command for sending all player data and getting it from server
	/// </summary>
	public class Cmd_load : Cmd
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
			public override string command
			{
				// Name the server dispatches on for loading the profile.
				get
				{
					return "load";
				}
			}


            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// Locale sent so the server can answer in the player's language.
                /// </summary>
                public string locale;
                public GSSConsummationData gssConsummationData;
            }
		}

		/// <summary>
		/// Response description
		/// </summary>
		public class Response : BaseResponse
		{
			/// <summary>
			/// Recieved data getter
			/// </summary>
			public GameState data;

			/// <summary>
			/// server time getter in utc
			/// </summary>
			public DateTime serverTime;

            /// <summary>
            /// Gets the date of last sync leaderboards.
            /// </summary>
            public DateTime lastLeaderboardSync;

            /// <summary>
            /// Gets the active leaderboards.
            /// </summary>
            public List<LeaderboardInfo> activeLeaderboards;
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
		public Cmd_load(Request.Parameters args)
		{
			// The request stores args by reference.
			Request request = new Request();
			request.parameters = args;

			// Build after parameters is set.
			this.BuildRequest(request);
		}

		// implementation -------------------------------------------------------------------------
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Question;
		}

		/// <summary>
		/// Text shown while the profile loads, looked up by its localization id.
		/// </summary>
		public override string GetStatusMessage()
		{
			return Strings.GetParticularString(
				"Message when game is loading player data from server",
				"LID_LOADING_PROFILE");
		}

		/// <summary>
		/// Returns false so no play state sync is demanded before this command; it loads the state
		/// itself.
		/// </summary>
		protected override bool IsPlayStateSynchronizationRequired()
		{
			return false;
		}

		protected override object BuildResponse(string content)
		{
			// The whole game state is decoded here, so this is the largest reply of these
			// commands.
			return JSONCodec.Decode<Response>(content, "Zenmetor.ContractKiller3.Game.Server.");
		}

		protected override void HandleResponse()
		{
			// No subscriber means the loaded state is dropped.
			if (this.OnResponse != null)
				this.OnResponse(
					(Response)this.response);
		}
	}
}
