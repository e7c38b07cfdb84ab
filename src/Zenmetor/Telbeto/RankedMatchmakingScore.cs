/*
 * Holds one ranked entry on a matchmaking board: board id, player id, score, rank and nickname,
 * with score and rank stored as longs. The parameterless constructor leaves the numbers at 0 and
 * the strings null. ToString prints five indented lines with no final newline.
 */
namespace zenmetor.Telbeto
{
    public class RankedMatchmakingScore
    {
        // constructors
        public RankedMatchmakingScore(string matchmakingId, string playerId, long score, long rank, string mickname)

        {
            this.matchmakingId = matchmakingId;
            this.playerId = playerId;
            this.score = score;
            this.rank = rank;
            // The nickname property takes the constructor's mickname argument.
            this.nickname = mickname;
        }
		public RankedMatchmakingScore()
		{
		}


        // properties
        public string matchmakingId { get; set; }
        public string playerId { get; set; }
        public long score { get; set; }
        public long rank { get; set; }
        public string nickname { get; set; }
		
        // methods
        public override string ToString()
        {
            return "    matchmakingId: " + matchmakingId + "\n" +
				   "    playerId: " + playerId + "\n" +
				   "    score: " + score + "\n" +
				   "    rank: " + rank + "\n" +
				   "    nickname: " + nickname;
        }
    }

}
