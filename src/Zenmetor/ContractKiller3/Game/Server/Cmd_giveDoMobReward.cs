using System;
using Zenmetor.JSON;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Query command gets domob reward for player
    /// </summary>
    public class Cmd_giveDoMobReward : Cmd
    {
        /// <summary>
        /// Request definition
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
            public override string command
            {
                // Name the server dispatches on; must match the server spelling.
                get { return "giveDoMobReward"; }
            }

            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// The parameters carry no fields beyond the common ones from Cmd.Parameters.
                /// </summary>
                public Parameters()
                {

                }
            }
        }

        /// <summary>
        /// Response of the command 
        /// </summary>
        public class Response : BaseResponse
        {

            /// <summary>
            /// Result getter - to check if command was successful
            /// </summary>
            public bool result;

            /// <summary>
            /// Returns cooldown time for next DoMob video
            /// </summary>
            public long nextVideoTimestamp;


        }

        // events ---------------------------------------------------------------------------------
        /// <summary>
        /// Handler for command success
        /// </summary>
        public Action<Response> OnResponse;


        // operations -----------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name='args'>
        /// Arguments for creating command
        /// </param>
        public Cmd_giveDoMobReward(
            Request.Parameters args)
        {
            Request request = new Request();
            request.parameters = args;

            this.BuildRequest(request);
        }


        // implementation -------------------------------------------------------------------------
        protected override CmdFlow GetFlow()
        {
            // Directive flow: a default response may be delivered through HandleDefaultResponse
            // instead of a server reply.
            return CmdFlow.Directive;
        }

        protected override object BuildResponse(string response)
        {
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            // Path for a real server reply, where result and nextVideoTimestamp come from the
            // server.
            if (this.OnResponse != null)
                this.OnResponse((Response)this.response);
        }

        /// <summary>
        /// The synthesized response sets result to true but leaves nextVideoTimestamp at 0, so
        /// callers cannot tell the next video time from it.
        /// </summary>
        protected override void HandleDefaultResponse()
        {
            // Subscribers get the same callback type on both paths.
            if (this.OnResponse != null)
                this.OnResponse(new Response{result = true});
        }
    }
}
