using System;
using System.Collections.Generic;

using Zenmetor.JSON;
using Zenmetor.Localization;
using zenmetor.Telbeto;


namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Query command that gets raw stats data for given player id
    /// </summary>
    public class Cmd_getPlayerStats : Cmd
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
            public override string command
            {
                // This string is the command name the server dispatches on; it must match the
                // server exactly.
                get { return "getPlayerStats"; }
            }


            /// <summary>
            /// Parameters class
            /// </summary>
            public class Parameters : Cmd.Parameters
            {
                /// <summary>
                /// Id of the player whose stats are read; it need not be the local player.
                /// </summary>
                public string playerId;
            }
        }



        /// <summary>
        /// Response for this query from game server
        /// </summary>
        public class Response : BaseResponse
        {

            /// <summary>
            /// Clan name getter
            /// </summary>
            public string clanName;

            /// <summary>
            /// Clan level getter
            /// </summary>
            public int clanLevel;

            /// <summary>
            /// Player level getter
            /// </summary>
            public int level;

            /// <summary>
            /// Player VP getter
            /// </summary>
            public long vp;

            /// <summary>
            /// Player ban status - if banned then popup with time will be shown
            /// </summary>
            public bool banned;

            /// <summary>
            /// PLayer Equipped weapon ids getter
            /// </summary>
            public List<string> equippedWeaponIds;

            /// <summary>
            /// Player weapon powers getter
            /// </summary>
            public List<long> weaponPowers;

            /// <summary>
            /// Player weapon tech power getter
            /// </summary>
            public List<long> weaponTechPowers;

            /// <summary>
            /// Player Base upgrades getter
            /// </summary>
            public UpgradesData baseUpgrades;

            /// <summary>
            /// Player Equipped base unit set getter
            /// </summary>
            public string equippedBaseUnitSet;

            /// <summary>
            /// Player Equipped body getter
            /// </summary>
            public string equippedBody;

            /// <summary>
            /// Player base room set getter
            /// </summary>
            public string baseRoomSet;

            /// <summary>
            /// Player supporter drone data getter
            /// </summary>
            public Dictionary<string, long> supportDroneData;

            /// <summary>
            /// Player personal contribution experience by season getter
            /// </summary>
            public long personalContributionExp;

            /// <summary>
            /// Player trap levels getter
            /// </summary>
            public Dictionary<string, int> trapLevels;

            /// <summary>
            /// Player robot levels data getter
            /// </summary>
            public Dictionary<string, int> robots;

        }

        // events ---------------------------------------------------------------------------------
        /// <summary>
        /// Success response handler of the query
        /// </summary>
        public Action<Response> OnResponse;


        // operations -----------------------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name='args'>
        /// Arguments for creating command
        /// </param>
        public Cmd_getPlayerStats(
            Request.Parameters args)
        {
            // The request keeps a reference to args rather than a copy.
            Request request = new Request();
            request.parameters = args;

            // Called after parameters is assigned so the built request includes them.
            this.BuildRequest(request);
        }


        // implementation -------------------------------------------------------------------------
        protected override CmdFlow GetFlow()
        {
            return CmdFlow.Question;
        }

        protected override object BuildResponse(string response)
        {
            // Dictionaries and lists in the response stay null if the server omits them, so
            // readers should check before use.
            return JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
        }

        protected override void HandleResponse()
        {
            // Without a subscriber the stats are discarded.
            if (this.OnResponse != null)
                this.OnResponse(
                    (Response)this.response);
        }
    }
}
