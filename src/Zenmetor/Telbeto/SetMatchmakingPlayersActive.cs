/*
 * Models a request listing matchmaking ids and player ids, and a reply returning a list of
 * PlayerAndStatus entries. Unlike most requests here, the overload taking passthrough comes first,
 * and the two-list overload sets passthrough to null. ToString prints the board ids one per line
 * but the player ids space separated on one line.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
    public class SetMatchmakingPlayersActiveRequest : AbstractTelbetoMessage 
    {
        // constructors
        public SetMatchmakingPlayersActiveRequest(List<string> listMatchmakingIds, List<string> playerIds, string passthrough)

        {
			// Both lists are stored by reference. Neither is checked here for null or for
			// duplicates.
			this.listMatchmakingIds = listMatchmakingIds;
            this.playerIds = playerIds;
            this.passthrough = passthrough;
        }
		/// <summary>
		/// Same as the overload above, with passthrough left null.
		/// </summary>
		public SetMatchmakingPlayersActiveRequest(List<string> listMatchmakingIds, List<string> playerIds)

        {
            this.listMatchmakingIds = listMatchmakingIds;
            this.playerIds = playerIds;
            this.passthrough = null;
        }


        // properties
        public List<string> listMatchmakingIds { get; set; }
        public List<string> playerIds { get; set; }
        

        // methods
        public override string ToString()
        {
            string activatedPlayerIdString = String.Empty;
			string matchmakingListString = String.Empty;
			if (listMatchmakingIds != null)
			{
				foreach (string matchmakingId in listMatchmakingIds)
				{
					// Board ids each end in a newline, so m1 and m2 print on separate lines under
					// the label. A null list puts the next label straight after it.
					matchmakingListString = matchmakingListString + matchmakingId + "\n";
				}
			}

            if (playerIds != null)
            {
                foreach (string playerId in playerIds)
                {
                    // Player ids share one line, each followed by a space, giving "p1 p2 " for two
                    // ids.
                    activatedPlayerIdString = activatedPlayerIdString + playerId + " ";
                }
            }
            // The list label ends with a newline and matchmakingListString supplies the rest, so
            // no extra newline is added before the player ids line.
            return "SetMatchmakingPlayerActiveRequest: \n" +
                    "  listMatchmakingIds: \n" + matchmakingListString +
                   "  playerIdsString: " + activatedPlayerIdString + "\n" +
                   "  passthrough: " + passthrough;
        }

    }

    public class SetMatchmakingPlayersActiveResponse : AbstractTelbetoResponseMessage
    {
        // constructors
        public SetMatchmakingPlayersActiveResponse()
        {
        }


        // properties
        public List<PlayerAndStatus> activatedPlayerIds { get; set; }


        // methods
        public override string ToString()
        {
            string activatedPlayerIdString = String.Empty;
            if (activatedPlayerIds != null)
            {
                foreach (PlayerAndStatus activatedPlayerId in activatedPlayerIds)
                {
                    // Each PlayerAndStatus ends with a newline, so the space added here begins the
                    // next entry's line. The first entry starts on the label's line.
                    activatedPlayerIdString = activatedPlayerIdString + activatedPlayerId + " ";
                }
            }
            return "SetMatchmakingPlayersActiveResponse: \n" +
                   "  activatedPlayerIds: " + activatedPlayerIdString + "\n" +
                   "  " + StatusToString();
        }

    }
}
