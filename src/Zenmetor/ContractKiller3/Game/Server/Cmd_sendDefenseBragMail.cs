using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Directive command for sending brag mail about survivability time (Just a chat).
    /// </summary>
    public class Cmd_sendDefenseBragMail : Cmd
    {
        /// <summary>
        /// Type of how long player survived.
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// Names are sent as strings; they must match the server spelling.
            /// </summary>
            DEFAULT,
            CHALLENGE,
            CLANWAR
        }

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
            public override string command { get { return "sendDefenseBragMail"; } }

            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// Text combined with type to build the content shown to the player.
                /// </summary>
                public string text;

                /// <summary>
                /// How long player survived. -> text and type will create content that is shown to player.
                /// </summary>
                public Type type;
            }
        }


        /// <summary>
        /// Response class definition
        /// </summary>
        public class Response : BaseResponse
        {
            /// <summary>
            /// Result of the request.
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
        public Cmd_sendDefenseBragMail(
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
        /// Default path reports "OK".
        /// </summary>
        protected override void HandleDefaultResponse()
        {
            if (this.OnResponse != null)
                this.OnResponse(new Response { result = "OK" });
        }
    }
}
