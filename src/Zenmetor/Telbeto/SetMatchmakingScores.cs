/*
 * Models a request carrying a list of MatchmakingScore, each holding a board id, a player id and a
 * long score, and a reply carrying a list of matchmaking id strings. Both ToString methods print
 * one entry per line under their label and treat a null list as empty.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
    public class SetMatchmakingScoresRequest : AbstractTelbetoMessage 
    {
        // constructors
        public SetMatchmakingScoresRequest(List<MatchmakingScore> matchmakingScores)

        {
            // The list is stored by reference. Entries for repeated players or several boards pass
            // through as given.
            this.matchmakingScores = matchmakingScores;
            this.passthrough = null;
        }
        public SetMatchmakingScoresRequest(List<MatchmakingScore> matchmakingScores, string passthrough)

        {
            this.matchmakingScores = matchmakingScores;
            this.passthrough = passthrough;
        }


        // properties
        public List<MatchmakingScore> matchmakingScores { get; set; }
        

        // methods
        public override string ToString()
        {
            string matchmakingScoresString = String.Empty;
            if (matchmakingScores != null)
            {
                foreach (MatchmakingScore matchmakingScore in matchmakingScores)
                {
                    // MatchmakingScore prints without a trailing newline, so this newline
                    // separates the entries and ends the last one before passthrough.
                    matchmakingScoresString = matchmakingScoresString + matchmakingScore + "\n";
                }
            }
            return "SetMatchmakingScoresRequest: \n" +
                   "  matchmakingScores: \n" + matchmakingScoresString +
                   "  passthrough: " + passthrough;
        }

    }

    public class SetMatchmakingScoresResponse : AbstractTelbetoResponseMessage
    {
        // constructors
        public SetMatchmakingScoresResponse()
        {
        }


        // properties
        public List<string> matchmakingIds { get; set; }


        // methods
        public override string ToString()
        {
            string matchmakingIdsString = String.Empty;
            if (matchmakingIds != null)
            {
                foreach (string matchmakingId in matchmakingIds)
                {
                    // Ids are newline separated, so ["m1","m2"] prints as two lines followed by
                    // the status text.
                    matchmakingIdsString = matchmakingIdsString + matchmakingId + "\n";
                }
            }
            return "SetMatchmakingScoresResponse: \n" +
                   "  matchmakingIds: \n" + matchmakingIdsString +
                   "  " + StatusToString();
        }

    }

}
