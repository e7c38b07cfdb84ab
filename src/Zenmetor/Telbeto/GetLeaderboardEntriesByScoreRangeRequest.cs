/*
 * Carries a leaderboard query by score bounds, paged by page and pageSize, filtered by entity type
 * and optionally ordered by sortOrder, with an optional passthrough. Four constructors cover each
 * combination of passthrough present or absent and sortOrder present or absent. ToString prints
 * each field on its own line for logging.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	public class GetLeaderboardEntriesByScoreRangeRequest : AbstractTelbetoMessage {
	    public string leaderboardName {	get; set; }
	    		
	    public long minScore {get; set; }
	    		
	    public long maxScore { get; set; }
	    		
	    public int page { get; set; }
	    		
	    public int pageSize { get; set; }
	    
	    public EntityType type { get; set; }

        public LeaderboardSortingOrder sortOrder { get; set; }
	    	    		 		 		

        /// <summary>
        /// Leaves sortOrder unassigned, so it keeps the enum's default value, the one whose
        /// underlying number is zero. Sets passthrough to null.
        /// </summary>
        public GetLeaderboardEntriesByScoreRangeRequest(
            string leaderboardName, 
            long minScore, 
            long maxScore,
            int page,
            int pageSize,
            EntityType type) {
            this.leaderboardName = leaderboardName;
            this.minScore = minScore;
            this.maxScore = maxScore;
            this.page = page;
            this.pageSize = pageSize;
            this.type = type;
            passthrough = null;
        }

        /// <summary>
        /// Same as the first overload but with a passthrough. The string goes sixth, before type,
        /// so the argument order differs from the property order.
        /// </summary>
        public GetLeaderboardEntriesByScoreRangeRequest(
            string leaderboardName, 
            long minScore, 
            long maxScore,
            int page,
            int pageSize,
            string passthrough,
            EntityType type) {
            this.leaderboardName = leaderboardName;
            this.minScore = minScore;
            this.maxScore = maxScore;
            this.page = page;
            this.pageSize = pageSize;
            this.type = type;
            this.passthrough = passthrough;
        }

        /// <summary>
        /// Supplies sortOrder explicitly and clears passthrough.
        /// </summary>
        public GetLeaderboardEntriesByScoreRangeRequest(
            string leaderboardName, 
            long minScore, 
            long maxScore,
            int page,
            int pageSize,
            EntityType type,
            LeaderboardSortingOrder sortOrder) {
            this.leaderboardName = leaderboardName;
            this.minScore = minScore;
            this.maxScore = maxScore;
            this.page = page;
            this.pageSize = pageSize;
            this.type = type;
            this.sortOrder = sortOrder;
            passthrough = null;
        }

        /// <summary>
        /// The only overload that sets every property from its arguments.
        /// </summary>
        public GetLeaderboardEntriesByScoreRangeRequest(
            string leaderboardName, 
            long minScore, 
            long maxScore,
            int page,
            int pageSize,
            string passthrough,
            EntityType type,
            LeaderboardSortingOrder sortOrder) {
            this.leaderboardName = leaderboardName;
            this.minScore = minScore;
            this.maxScore = maxScore;
            this.page = page;
            this.pageSize = pageSize;
            this.type = type;
            this.sortOrder = sortOrder;
            this.passthrough = passthrough;
        }
	    	    	    		    	
	    /// <summary>
	    /// sortOrder and type print through the enum ToString, which gives the member name, or the
	    /// bare number if the value matches no defined member.
	    /// </summary>
	    public override string ToString() {
	        string retVal = "GetLeaderboardEntriesByScoreRangeRequest: \n"
	            + "  leaderboardName: " + leaderboardName + "\n"
	            + "  minScore: " + minScore + "\n"
	            + "  maxScore: " + maxScore + "\n"
	            + "  page: " + page + "\n"
	            + "  pageSize: " + pageSize + "\n"
                + "  type: " + type + "\n"
                + "  sortOrder: " + sortOrder + "\n"
	            + "  passthrough: " + passthrough;
	        return retVal;
	    }
	}
}
