using System.Collections.Generic;

using Zenmetor.JSON;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3.PackagesExtensions.AOps;
using ExitGames.PUN;
using System;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Exchange command for joining specific room
    /// </summary>
    public class Cmd_joinSMMRoom : Cmd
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
            public override string command { get { return "joinSMMRoom"; } }

            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// Maps each Photon cloud region to an int the server uses to choose the room
                /// region.
                /// </summary>
                public Dictionary<CloudRegionCode, int> regions;
                /// <summary>
                /// Photon user id of this client so the server can place it in the room.
                /// </summary>
                public string photonUserId;
            }
        }

        /// <summary>
        /// Response for joining Sector Meltdown room
        /// </summary>
        public class Response : BaseResponse
        {
            /// <summary>
            /// Fields are decoded from the server reply; region is the Photon region the client
            /// should connect to.
            /// </summary>
            public string room;
            public int rank;
            public string mission;
            public string group;
            public CloudRegionCode region;
            public int playerId;
        }

        /// <summary>
        /// Finished once, either with the decoded response or with an exception.
        /// </summary>
        private readonly FutureFunc<Response> _operation = new FutureFunc<Response>();


        // operations -----------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name='args'>
        /// Arguments for creating command
        /// </param>
        public Cmd_joinSMMRoom(Request.Parameters args)
        {
            // The request keeps a reference to args.
            Request request = new Request { parameters = args };

            BuildRequest(request);
        }

        // implementation -------------------------------------------------------------------------

        protected override CmdFlow GetFlow() { return CmdFlow.Exchange; }

        protected override object BuildResponse(string response)
        {
            // Uses the same namespace prefix as every other command in this namespace.
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        /// <summary>
        /// Operation getter
        /// </summary>
        public IFunc<Response> operation { get { return _operation; } }

        protected override void HandleResponse()
        {
            // Guards against a second finish, since the operation may already be finished by
            // HandleError.
            if (!_operation.isFinished)
                _operation.Finish((Response)response);
        }

        /// <summary>
        /// Turns a server error into an exception on the operation so awaiting callers see the
        /// failure.
        /// </summary>
        protected override void HandleError(zenmetor.Telbeto.CustomGameServerMessageResponse response)
        {
            // Unlike HandleResponse this does not check isFinished first.
            _operation.Finish(new InvalidOperationException(response.ToString()));
        }

    }
}
