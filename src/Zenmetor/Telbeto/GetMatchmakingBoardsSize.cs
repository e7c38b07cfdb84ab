/*
 * Asks for the sizes of several matchmaking boards in one call, and models the reply. The request
 * carries a list of matchmaking ids and a PresenceType. The reply returns a list of
 * MatchmakingIdAndSize items, each printing its own id and size. Both ToString methods walk their
 * list and treat a null list as empty.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
    public class GetMatchmakingBoardsSizeRequest : AbstractTelbetoMessage 
    {
        // constructors
        public GetMatchmakingBoardsSizeRequest(List<string> matchmakingIds, PresenceType type)

        {
            // The list is stored by reference, so the request sees any change the caller makes to
            // it later.
            this.matchmakingIds = matchmakingIds;
            this.type = type;
            this.passthrough = null;
        }
        public GetMatchmakingBoardsSizeRequest(List<string> matchmakingIds, PresenceType type, string passthrough)

        {
            this.matchmakingIds = matchmakingIds;
            this.type = type;
            this.passthrough = passthrough;
        }


        // properties
        public List<string> matchmakingIds { get; set; }
        public PresenceType type { get; set; }
        

        // methods
        public override string ToString()
        {
            string matchmakingIdsString = String.Empty;
            if (matchmakingIds != null)
            {
                foreach (string id in matchmakingIds)
                {
                    // Each id is followed by two spaces, so the ids a and b print as "a  b  " with
                    // a trailing separator. A null or empty list prints nothing after the label.
                    matchmakingIdsString = matchmakingIdsString + id + "  ";
                }
            }
            return "GetMatchmakingBoardsSizeRequest: \n" +
                   "  matchmakingIds: " + matchmakingIdsString + "\n" +
                   "  type: " + type + "\n" +
                   "  passthrough: " + passthrough;
        }

    }

    public class GetMatchmakingBoardsSizeResponse : AbstractTelbetoResponseMessage
    {
        // constructors
        public GetMatchmakingBoardsSizeResponse()
        {
        }


        // properties
        public List<MatchmakingIdAndSize> matchmakingIdsAndSize { get; set; }


        // methods
        public override string ToString()
        {
            string matchmakingIdsAndSizeString = String.Empty;
            if (matchmakingIdsAndSize != null)
            {
                foreach (MatchmakingIdAndSize matchmakingIdAndSize in matchmakingIdsAndSize)
                {
                    // Each entry ends with a newline, so the status line that follows starts on a
                    // fresh line. With no entries, it follows the label's newline instead.
                    matchmakingIdsAndSizeString = matchmakingIdsAndSizeString + matchmakingIdAndSize + "\n";
                }
            }
            return "GetMatchmakingBoardsSizeResponse: \n" +
                   "  matchmakingIdsAndSize: \n" + matchmakingIdsAndSizeString +
                   "  " + StatusToString();
        }

    }


}
