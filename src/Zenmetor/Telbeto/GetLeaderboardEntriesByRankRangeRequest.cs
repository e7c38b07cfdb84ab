/*
 * Carries a leaderboard name, rank bounds minRank and maxRank, and an entity type, plus an
 * optional passthrough. The two constructors differ only in whether passthrough is given, and
 * ToString lists every field for logging.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	public class GetLeaderboardEntriesByRankRangeRequest : AbstractTelbetoMessage {
	    public string leaderboardName {	get; set; }
	    		
	    public long minRank {get; set; }
	    		
	    public long maxRank { get; set; }
	       			
        public EntityType type { get; set; }
        
	    	    		 		 		
	 	/// <summary>
	 	/// Leaves passthrough null. The second overload is the only way to set it at construction.
	 	/// </summary>
	 	public GetLeaderboardEntriesByRankRangeRequest(
	            string leaderboardName, 
	            long minRank, 
	            long maxRank,
                EntityType type) {
	        this.leaderboardName = leaderboardName;
            this.minRank = minRank;
            this.maxRank = maxRank;
            this.type = type;
            passthrough = null;
	    }

	    /// <summary>
	    /// In this signature passthrough comes before type, so the string argument goes fourth and
	    /// the EntityType goes last.
	    /// </summary>
	    public GetLeaderboardEntriesByRankRangeRequest(
            string leaderboardName, 
            long minRank, 
            long maxRank,
            string passthrough,
            EntityType type) {
            this.leaderboardName = leaderboardName;
            this.minRank = minRank;
            this.maxRank = maxRank;
            this.type = type;
            this.passthrough = passthrough;
        }
	    	    	    		    	
	    public override string ToString() {
	        string retVal = "GetLeaderboardEntriesByRankRangeRequest: \n"
	            + "  leaderboardName: " + leaderboardName + "\n"
	            + "  minRank: " + minRank + "\n"
	            + "  maxRank: " + maxRank + "\n"
	            + "  type: " + type + "\n"
	            + "  passthrough: " + passthrough;
	        return retVal;
	    }
	}
}
