/*
 * Carries a request to add a signed amount to one owner's entry on a named leaderboard, with an
 * optional passthrough string set by the chosen constructor. ToString renders every field, one per
 * line, for logging.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	public class ApplyDeltaToLeaderboardEntryRequest : AbstractTelbetoMessage {
	    public string leaderboardName	{ get; set; }
	    		
	    public string ownerId	{ get; set; }
	    		
	    public long delta	{ get; set; }
	    	    		 		 		
	 	/// <summary>
	 	/// Sets passthrough to null explicitly. Use the four-argument overload to supply one.
	 	/// </summary>
	 	public ApplyDeltaToLeaderboardEntryRequest(
	            string leaderboardName, 
	            string ownerId, 
	            long delta) {
	        this.leaderboardName = leaderboardName;
	        this.ownerId = ownerId;
	        this.delta = delta;
	        passthrough = null;
	    }

	    public ApplyDeltaToLeaderboardEntryRequest(
            string leaderboardName, 
            string ownerId, 
            long delta,
            string passthrough) {
            this.leaderboardName = leaderboardName;
            this.ownerId = ownerId;
            this.delta = delta;
            this.passthrough = passthrough;
        }
	    	    	    		    	
	    /// <summary>
	    /// Null strings concatenate as empty text, so a missing ownerId prints as "ownerId: " with
	    /// nothing after it.
	    /// </summary>
	    public override string ToString() {
	        string retVal = "ApplyDeltaToLeaderboardEntryRequest: \n"
	            + "  leaderboardName: " + leaderboardName + "\n"
	            + "  ownerId: " + ownerId + "\n"
	            + "  delta: " + delta + "\n"
	            + "  passthrough: " + passthrough;
	        return retVal;
	    }
	}
}
