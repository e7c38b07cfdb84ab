/*
 * Holds a long delta for one player on one matchmaking board, where MatchmakingScore holds a
 * score. Being a long, the delta can be negative. The parameterless constructor leaves the ids
 * null and delta 0. ToString prints three indented lines with no trailing newline.
 */
namespace zenmetor.Telbeto
{
    public class MatchmakingScoreDelta
    {
        // constructors
        public MatchmakingScoreDelta(string matchmakingId, string playerId, long delta)

        {
            this.matchmakingId = matchmakingId;
            this.playerId = playerId;
            this.delta = delta;
        }
		public MatchmakingScoreDelta()
		{
		}


        // properties
        public string matchmakingId { get; set; }
        public string playerId { get; set; }
        public long delta { get; set; }
		
        // methods
        public override string ToString()
        {
            return "    matchmakingId: " + matchmakingId + "\n" +
				   "    playerId: " + playerId + "\n" +
				   "    delta: " + delta;
        }
    }

}
