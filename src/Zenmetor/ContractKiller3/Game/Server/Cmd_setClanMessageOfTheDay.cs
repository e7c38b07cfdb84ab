using System;

using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Directive command that sets new clan message of the day to server
    /// </summary>
    public class Cmd_setClanMessageOfTheDay : Cmd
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
            public override string command { get { return "setClanMessageOfTheDay"; } }

            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// The new message text sent to the server.
                /// </summary>
                public string ann;
            }
        }

        /// <summary>
        /// Exact response subclass
        /// </summary>
        public class Response : BaseResponse
        {
            /// <summary>
            /// Directive response should return "OK"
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
        public Cmd_setClanMessageOfTheDay(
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
        
        protected override object BuildResponse(string response)
        {
            // Decodes the one-word result.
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
        /// Default path reports "OK" so subscribers run their success code.
        /// </summary>
        protected override void HandleDefaultResponse()
        {
            if (this.OnResponse != null)
                this.OnResponse(new Response{result = "OK"});
        }
        

    }
}
