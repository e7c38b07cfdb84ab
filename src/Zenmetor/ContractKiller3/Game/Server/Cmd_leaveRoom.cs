using System;

using ExitGames.PUN;
using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{

    /// <summary>
    /// Directive command for leaving Sector Meltdown room
    /// </summary>
    public class Cmd_leaveRoom : Cmd
    {
        /// <summary>
        /// Request parameters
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
            public override string command { get { return "leaveSMMRoom"; } }

            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// Region, room and Photon user id should match the values used when joining the
                /// room.
                /// </summary>
                public CloudRegionCode region;
                public string room;
                public string photonUserId;
            }
        }

        /// <summary>
        /// Response after leaving room successfully
        /// </summary>
        public class Response : BaseResponse
        {
            /// <summary>
            /// Result field getter for one word response
            /// </summary>
            public string result;
        }

        // events ---------------------------------------------------------------------------------
        /// <summary>
        /// Success response handler
        /// </summary>
        public event Action<Response> OnResponse;

        // operations -----------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name='args'>
        /// Arguments for creating command
        /// </param>
        public Cmd_leaveRoom(Request.Parameters args)
        {
            // The request stores args by reference.
            Request request = new Request { parameters = args };

            // Build after parameters is set.
            BuildRequest(request);
        }

        // implementation -------------------------------------------------------------------------
        protected override CmdFlow GetFlow() { return CmdFlow.Directive; }

        /// <summary>
        /// A real reply carries the one-word result from the server.
        /// </summary>
        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            // OnResponse is a C# event, so only this class can raise it.
            if (OnResponse != null)
                OnResponse((Response)response);
        }

        /// <summary>
        /// The synthesized reply always reports "OK"; callers cannot tell it from a real server
        /// answer by result alone.
        /// </summary>
        protected override void HandleDefaultResponse()
        {
            if (OnResponse != null)
                OnResponse(new Response { result = "OK" });
        }
    }
}
