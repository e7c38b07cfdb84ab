/*
 * Models a request that lists matchmaking ids alongside PlayerAndTTL pairs, each giving a player a
 * time to live in seconds, and a reply returning PlayerAndStatus entries. It follows the active
 * request but uses PlayerAndTTL items in place of plain player ids. ToString prints board ids and
 * TTL entries on their own lines and treats null lists as empty.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
    public class SetMatchmakingPlayersInactiveRequest : AbstractTelbetoMessage 
    {
        // constructors
        public SetMatchmakingPlayersInactiveRequest(List<string> listMatchmakingIds, List<PlayerAndTTL> listPlayersAndTTLs)

        {
			// The lists are kept by reference and not validated. Time-to-live values come only
			// from the PlayerAndTTL items.
			this.listMatchmakingIds = listMatchmakingIds;
			this.listPlayersAndTTLs = listPlayersAndTTLs;
            this.passthrough = null;
        }
		public SetMatchmakingPlayersInactiveRequest(List<string> listMatchmakingIds, List<PlayerAndTTL> listPlayersAndTTLs, string passthrough)

        {
			this.listMatchmakingIds = listMatchmakingIds;
			this.listPlayersAndTTLs = listPlayersAndTTLs;
            this.passthrough = passthrough;
        }


        // properties
        public List<string> listMatchmakingIds { get; set; }
		public List<PlayerAndTTL> listPlayersAndTTLs { get; set; }
        

        // methods
        public override string ToString()
        {
			string listMatchmakingIdsString = String.Empty;
			if (listMatchmakingIds != null)
			{
				foreach (string matchmakingId in listMatchmakingIds)
				{
					listMatchmakingIdsString = listMatchmakingIdsString + matchmakingId + "\n";
				}
			}
			string listPlayersAndTTLsString = String.Empty;
			if (listPlayersAndTTLs != null)
			{
				foreach (PlayerAndTTL playerAndTTL in listPlayersAndTTLs)
				{
					// PlayerAndTTL already ends with a newline, so appending another leaves a
					// blank line after each entry. Two entries give four text lines and two blank
					// ones.
					listPlayersAndTTLsString = listPlayersAndTTLsString + playerAndTTL + "\n";
				}
			}

            // Both list labels end with a newline and their strings supply their own, so
            // passthrough follows the last entry directly.
            return "SetMatchmakingPlayersInactiveRequest: \n" +
				   "  listMatchmakingIds: \n" + listMatchmakingIdsString +
				   "  listPlayersAndTTLs: \n" + listPlayersAndTTLsString +
                   "  passthrough: " + passthrough;
        }

    }

    public class SetMatchmakingPlayersInactiveResponse : AbstractTelbetoResponseMessage
    {
        // constructors
        public SetMatchmakingPlayersInactiveResponse()
        {
        }


        // properties
        public List<PlayerAndStatus> inactivePlayerIds { get; set; }


        // methods
        public override string ToString()
        {
            string inactivePlayerIdString = String.Empty;
            if (inactivePlayerIds != null)
            {
                foreach (PlayerAndStatus inactivePlayerId in inactivePlayerIds)
                {
                    // PlayerAndStatus supplies each entry's final newline, so the added space
                    // starts the next entry's line.
                    inactivePlayerIdString = inactivePlayerIdString + inactivePlayerId + " ";
                }
            }
            return "SetMatchmakingPlayerInactiveResponse: \n" +
                   "  inactivePlayerIds: " + inactivePlayerIdString + "\n" +
                   "  " + StatusToString();
        }

    }
}
