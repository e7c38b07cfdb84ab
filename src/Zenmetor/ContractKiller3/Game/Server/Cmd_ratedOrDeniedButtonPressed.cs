using System;

using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Directive commands focuses on denying or accepting rating prompt.
    /// </summary>
    public class Cmd_ratedOrDeniedButtonPressed : Cmd
    {

        /// <summary>
        /// General class that represents request info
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
            public override string command { get { return "ratedOrDeniedButtonPressed"; } }

            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {

            }
        }

        /// <summary>
        /// General class that represents response info from server
        /// </summary>
        public class Response : BaseResponse
        {
            /// <summary>
            /// Result field, is "OK" in success case
            /// </summary>
            public string result;
        }

        // events ---------------------------------------------------------------------------------
        /// <summary>
        /// Handler for success response
        /// </summary>
        public Action<Response> OnResponse;


        // operations -----------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name='args'>
        /// Arguments for creating command
        /// </param>
        public Cmd_ratedOrDeniedButtonPressed(
            Request.Parameters args)
        {
            // The request stores args by reference.
            Request request = new Request();
            request.parameters = args;

            // Build after parameters is set.
            this.BuildRequest(request);
        }


        // implementation -------------------------------------------------------------------------
        protected override CmdFlow GetFlow() { return CmdFlow.Directive; }

        /// <summary>
        /// Decodes the one-word result.
        /// </summary>
        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            // Real reply path.
            if (this.OnResponse != null)
                this.OnResponse(
                    (Response)this.response);
        }
        /// <summary>
        /// Default path reports "OK", matching the expected success word.
        /// </summary>
        protected override void HandleDefaultResponse()
        {
            if (this.OnResponse != null)
                this.OnResponse(new Response { result = "OK" });
        }
    }
}
