using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Exchange command to join existing clan
    /// </summary>
    public class Cmd_joinClan : Cmd
    {

        /// <summary>
        /// Most statuses refers to <see cref="Zenmetor.ContractKiller3.Model.ClanErrors"/>
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// Status names are decoded from server strings; keep them spelled as the server sends
            /// them.
            /// </summary>
            CANNOT_ADD_MEMBER,
            GROUP_JOIN_REQUEST_ALREADY_EXISTS,
            VERIFY_EXCEPTION,
            GROUP_DOES_NOT_EXIST,
            HAVE_CLAN_ALREADY,
            CLANWAR_NOT_ENDED,
            LEAVE_TIME_NOT_EXPIRED,
            /// <summary>
            /// Only NO_ERROR means the join succeeded; state is expected to be filled only then.
            /// </summary>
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
            public override string command { get { return "joinClan"; } }

            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// The clan is addressed by name, not by id.
                /// </summary>
                public string name;
            }
        }

        /// <summary>
        /// The response from the server.
        /// </summary>
        public class Response : BaseResponse
        {
            /// <summary>
            /// Full clan state after operation is successful
            /// </summary>
            public ClanState state;

            /// <summary>
            /// Status from the server
            /// </summary>
            public Status status;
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
        public Cmd_joinClan(
            Request.Parameters args)
        {
            // The parameters are kept by reference, not copied.
            Request request = new Request();
            request.parameters = args;

            this.BuildRequest(request);
        }

        // implementation -------------------------------------------------------------------------
        protected override CmdFlow GetFlow()
        {
            // Exchange flow: this command waits for the server's answer and has no default
            // response.
            return CmdFlow.Exchange;
        }

        protected override object BuildResponse(string response)
        {
            // The decoded status selects which of the enum cases the caller must handle.
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            // No subscriber means the returned clan state is ignored.
            if (this.OnResponse != null)
                this.OnResponse(
                    (Response)this.response);
        }
    }
}
