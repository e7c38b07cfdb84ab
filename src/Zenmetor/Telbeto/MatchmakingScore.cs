/*
 * Holds one player's long score on one matchmaking board and serves as an element of
 * SetMatchmakingScoresRequest. The parameterless constructor leaves the ids null and the score 0.
 * ToString prints three four-space indented lines without a final newline, so the caller supplies
 * the separator.
 */
namespace zenmetor.Telbeto
{
    public class MatchmakingScore
    {
        // constructors
        public MatchmakingScore(string matchmakingId, string playerId, long score)

        {
            this.matchmakingId = matchmakingId;
            this.playerId = playerId;
            this.score = score;
        }
		public MatchmakingScore()
		{
		}


        // properties
        public string matchmakingId { get; set; }
        public string playerId { get; set; }
        public long score { get; set; }
		
        // methods
        public override string ToString()
        {
            return "    matchmakingId: " + matchmakingId + "\n" +
				   "    playerId: " + playerId + "\n" +
				   "    score: " + score;
        }
    }

}
