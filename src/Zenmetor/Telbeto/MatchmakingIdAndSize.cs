/*
 * Pairs a matchmaking id with a long size, as returned in GetMatchmakingBoardsSizeResponse. The
 * parameterless constructor leaves the id null and size 0. ToString prints two indented lines with
 * no trailing newline.
 */
namespace zenmetor.Telbeto
{
    public class MatchmakingIdAndSize
    {
        // constructors
        public MatchmakingIdAndSize(string matchmakingId, long size)

        {
            this.matchmakingId = matchmakingId;
            this.size = size;
        }
		public MatchmakingIdAndSize()
		{
		}


        // properties
        public string matchmakingId { get; set; }
        public long size { get; set; }
		
        // methods
        public override string ToString()
        {
            return "    matchmakingId: " + matchmakingId + "\n" +
				   "    size: " + size;
        }
    }

}
