using System;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.PackagesExtensions.AOps;
using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Request command for leaving clan 
    /// </summary>
    public class Cmd_leaveClan : Cmd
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
            public override string command { get { return "leaveClan"; } }

            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {

            }
        }


        // operations -----------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name='args'>
        /// Arguments for creating command
        /// </param>
        public Cmd_leaveClan(Request.Parameters args)
        {
            // The request stores args by reference.
            Request request = new Request();
            request.parameters = args;

            // Build after parameters is assigned.
            this.BuildRequest(request);
        }

        // implementation -------------------------------------------------------------------------
        protected override CmdFlow GetFlow() { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        {
            // Shares RemoveFromClanCmdResponse with kickFromClan so both removals can be handled
            // alike.
            return JSONCodec.Decode<RemoveFromClanCmdResponse>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            // No subscriber means the result is ignored.
            if (OnResponse != null)
                OnResponse((RemoveFromClanCmdResponse)response);
        }
    }
}
