using System;
using System.Collections.Generic;

using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Directive command for changing status of mail messages to Read
    /// </summary>
    public class Cmd_markMailMessagesAsRead : Cmd
    {
        /// <summary>
        /// Helper class for proper serialization of string array
        /// </summary>
        public class MailIdsContainer
        {
            /// <summary>
            /// Wrapping the list in an object lets it serialize as a named field rather than a bare
            /// array.
            /// </summary>
            public List<string> ids;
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
            public override string command { get { return "markMailMessagesAsRead"; } }

            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// Ids of the mail messages to mark; an empty or null list sends no ids.
                /// </summary>
                public MailIdsContainer idContainer;
            }
        }

        /// <summary>
        /// Response on directive command for one word from server
        /// </summary>
        public class Response : BaseResponse
        {
            /// <summary>
            /// Result word for directive command "OK"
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
        public Cmd_markMailMessagesAsRead(
            Request.Parameters args)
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
            // Directive flow: a default reply can replace the server answer.
            return CmdFlow.Directive;
        }

        protected override object BuildResponse(string response)
        {
            // A real reply carries the server's one-word result.
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            // Without a subscriber the result is ignored.
            if (this.OnResponse != null)
                this.OnResponse(
                    (Response)this.response);
        }

        /// <summary>
        /// The synthesized reply uses "OK" to look like a real success.
        /// </summary>
        protected override void HandleDefaultResponse()
        {
            if (this.OnResponse != null)
                this.OnResponse(new Response{result = "OK"});
        }
    }
}
