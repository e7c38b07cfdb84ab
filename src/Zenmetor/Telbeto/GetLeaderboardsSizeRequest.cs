/*
 * Carries a request that names several leaderboards at once, plus an optional passthrough set by
 * the second constructor. ToString joins the names on a single line for logging.
 */
using System.Collections.Generic;
using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	public class GetLeaderboardsSizeRequest : AbstractTelbetoMessage {
	    public List<string> leaderboardNames {	get; set; }
	    		
	    		 		 		
 

        public GetLeaderboardsSizeRequest(
            List<string> leaderboardNames) {
            this.leaderboardNames = leaderboardNames;
            passthrough = null;
        }

        public GetLeaderboardsSizeRequest(
            List<string> leaderboardNames,
            string passthrough) {
            this.leaderboardNames = leaderboardNames;
            this.passthrough = passthrough;
        }
	    		        	    	    		    	
	    /// <summary>
	    /// Separates names by two spaces, with a trailing pair, so ["x", "y"] renders as "x  y  ".
	    /// A null list prints an empty value.
	    /// </summary>
	    public override string ToString() {
	        string leaderboardNamesString = string.Empty;
	        if (null != leaderboardNames) {
	            foreach (string leaderboardName in leaderboardNames) {
	                leaderboardNamesString = leaderboardNamesString + leaderboardName + "  ";
	            }
	        }
	        string retVal = "GetLeaderboardsSizeRequest: \n"
	            + "  leaderboardNames: " + leaderboardNamesString + "\n"
                + "  passthrough: " + passthrough;
	        return retVal;
	    }
	}
}
