using System;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.PackagesExtensions.AOps;
using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Request command that kicks player from clan
    /// </summary>
    public class Cmd_kickFromClan : Cmd
    {
        /// <summary>
        /// Success response handler
        /// </summary>
        public Action<RemoveFromClanCmdResponse> OnResponse;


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
            public override string command { get { return "kickFromClan"; } }

            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// Id of the clan member to remove.
                /// </summary>
                public string userId;
            }
        }


        // operations -----------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name='args'>
        /// Arguments for creating command
        /// </param>
        public Cmd_kickFromClan(Request.Parameters args)
        {
            // The request stores args by reference.
            Request request = new Request();
            request.parameters = args;

            // Build after parameters are set.
            BuildRequest(request);
        }

        // implementation -------------------------------------------------------------------------
        protected override CmdFlow GetFlow() { return CmdFlow.Exchange; }

        protected override object BuildResponse(string response)
        {
            // Decodes to the shared RemoveFromClanCmdResponse type used by leaveClan as well.
            return JSONCodec.Decode<RemoveFromClanCmdResponse>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            // Without a subscriber the removal result is not observed.
            if (OnResponse != null)
                OnResponse((RemoveFromClanCmdResponse)response);
        }
    }
}
