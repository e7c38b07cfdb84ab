using System;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Define command that sets clan attributes in user admin panel
    /// </summary>
    public class Cmd_setClanAttributes : Cmd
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
            public override string command { get { return "setClanAttributes"; } }

            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// Clan description getter
                /// </summary>
                public string description;

                /// <summary>
                /// Clan min level getter
                /// </summary>
                public int minLevel;

                /// <summary>
                /// Clan min VP getter
                /// </summary>
                public long minVP;

                /// <summary>
                /// Clan join type getter
                /// </summary>
                public ClanState.JoinType joinType;
            }
        }

        /// <summary>
        /// Response from server
        /// </summary>
        public class Response : BaseResponse
        {
            /// <summary>
            /// One-word result from the server.
            /// </summary>
            public string result;
        }

        // events ---------------------------------------------------------------------------------
        /// <summary>
        /// Handler for response
        /// </summary>
        public Action<Response> OnResponse;


        // operations -----------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name='args'>
        /// Arguments for creating command
        /// </param>
        public Cmd_setClanAttributes(
            Request.Parameters args)
        {
            // The request stores args by reference; all four attributes are sent together.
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
        /// Default path reports "OK" without confirming the server applied the attributes.
        /// </summary>
        protected override void HandleDefaultResponse()
        {
            if (this.OnResponse != null)
                this.OnResponse(new Response { result = "OK" });
        }
    }
}
