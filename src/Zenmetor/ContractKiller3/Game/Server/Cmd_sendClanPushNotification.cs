using System;

using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Exchange command for sending push notifications inside group.
    /// </summary>
    public class Cmd_sendClanPushNotification : Cmd
    {
        /// <summary>
        /// Statuses that server responce with.
        /// </summary>
        public enum Status
        {
            /// <summary>
            /// Names must match the server strings exactly to decode.
            /// </summary>
            NOT_IN_CLAN,
            MESSAGE_IS_NOT_VALID,
            YOU_CANT_SEND_MESSAGE_NOW,
            /// <summary>
            /// Only NO_ERROR means the notification was sent.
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
            public override string command { get { return "sendClanPushNotification"; } }

            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// Text sent to clan members; the server may reject it with MESSAGE_IS_NOT_VALID.
                /// </summary>
                public string message;
            }
        }

        /// <summary>
        /// Exact response definition
        /// </summary>
        public class Response : BaseResponse
        {
            /// <summary>
            /// Decoded status; check it before trusting the times.
            /// </summary>
            public Status status;
            /// <summary>
            /// Server time getter in UTC
            /// </summary>
            public DateTime serverTime;
            /// <summary>
            /// Last pushendification time getter
            /// </summary>
            public DateTime lastPushNotificationTime;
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
        public Cmd_sendClanPushNotification(
            Request.Parameters args)
        {


            // The request stores args by reference.
            Request request = new Request();
            request.parameters = args;
            
            // Build after parameters is set.
            this.BuildRequest(request);
        }
        
        
        // implementation -------------------------------------------------------------------------
        protected override CmdFlow GetFlow() { return CmdFlow.Exchange; }
        
        protected override object BuildResponse(string response)
        {
            // Both times come from the server clock so the caller can compare them without device
            // clock skew.
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }
        
        protected override void HandleResponse()
        {
            // Exchange flow has no default response, so this is the only callback path.
            if (this.OnResponse != null)
                this.OnResponse(
                    (Response)this.response);

        }
    }
}
