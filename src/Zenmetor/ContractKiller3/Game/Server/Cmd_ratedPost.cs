using System;
using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Directive command for uploading results after rating en app
    /// </summary>
    public class Cmd_ratedPost : Cmd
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
            public override string command { get { return "ratedPost"; } }

            /// <summary>
            /// Parameters of the request
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
            }
        }



        /// <summary>
        /// Response "OK" from the server
        /// </summary>
        public class Response : BaseResponse
        {
            /// <summary>
            /// Result string in this case "OK" is returned
            /// </summary>
            public string result;
        }

        // events ---------------------------------------------------------------------------------
        /// <summary>
        /// Success response handler
        /// </summary>
        public Action<Response> OnResponse;


        // operations -----------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name='args'>
        /// Arguments for creating command
        /// </param>
        public Cmd_ratedPost(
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
        /// Default path always reports "OK".
        /// </summary>
        protected override void HandleDefaultResponse()
        {
            if (this.OnResponse != null)
                this.OnResponse(new Response { result = "OK" });
        }
    }
}
