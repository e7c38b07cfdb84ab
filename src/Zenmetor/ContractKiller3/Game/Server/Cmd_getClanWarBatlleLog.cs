using System;
using System.Collections.Generic;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{


    /// <summary>
    /// Query command for getting clan war log battles positions
    /// </summary>
    public class Cmd_getClanWarBatlleLog : Cmd
    {
        /// <summary>
        /// Statuses incoming from server
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// The server sends these names as strings, so each member name must match the server's
            /// spelling exactly; renaming a member breaks decoding of that status.
            /// </summary>
            NOT_IN_CLAN,
            NO_ERROR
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
            public override string command { get { return "getClanWarBatlleLog"; } }

            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// Page index of the log to read, paired with size as the number of entries per
                /// page.
                /// </summary>
                public int index;
                public int size;
            }
        }

        /// <summary>
        /// Response from server
        /// </summary>
        public class Response : BaseResponse
        {
            /// <summary>
            /// <see cref="Status"/>
            /// </summary>
            public Status status;

            /// <summary>
            /// All log battles by pages count (size of pages)
            /// </summary>
            public long maxSize;

            /// <summary>
            /// Entries of log for the current page 
            /// </summary>
            public List<ClanWarBattleLogEntry> entries;
        }


        // events ---------------------------------------------------------------------------------
        /// <summary>
        /// Success response hander
        /// </summary>
        public Action<Response> OnResponse;


        // operations -----------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name='args'>
        /// Arguments for creating command
        /// </param>
        public Cmd_getClanWarBatlleLog(
            Request.Parameters args)
        {
            // The parameters object is stored by reference, so changing args after this line and
            // before sending changes what is sent.
            Request request = new Request();
            request.parameters = args;

            // BuildRequest must run last, after parameters is set, so the built request carries
            // them.
            BuildRequest(request);
        }


        // implementation -------------------------------------------------------------------------
        protected override CmdFlow GetFlow() { return CmdFlow.Question; }

        protected override object BuildResponse(string response)
        {
            // The namespace prefix passed to the decoder ends with a dot, so it is presumably
            // joined directly to a type name; a namespace rename must update this string.
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            // With no subscriber the decoded response is dropped without error.
            if (OnResponse != null)
                OnResponse((Response)this.response);
        }
    }
}
