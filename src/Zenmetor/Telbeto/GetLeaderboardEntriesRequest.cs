/*
 * Carries a request for the entries of a given list of owner ids on one named leaderboard,
 * filtered by entity type, with an optional passthrough. ToString flattens the id list into a
 * single line.
 */
using System.Collections.Generic;
using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	public class GetLeaderboardEntriesRequest : AbstractTelbetoMessage {
	    public string leaderboardName {	get; set; }
	    		
	    public List<string> ownerIds {get; set; }
	       			
        public EntityType type { get; set; }
        
	    	    		 		 		

        public GetLeaderboardEntriesRequest(
            string leaderboardName, 
            List<string> ownerIds,
            EntityType type) {
            this.leaderboardName = leaderboardName;
            this.ownerIds = ownerIds;
            this.type = type;
            passthrough = null;
        }

        /// <summary>
        /// Here passthrough is the third argument, ahead of type.
        /// </summary>
        public GetLeaderboardEntriesRequest(
            string leaderboardName, 
            List<string> ownerIds,
            string passthrough,
            EntityType type) {
            this.leaderboardName = leaderboardName;
            this.ownerIds = ownerIds;
            this.type = type;
            this.passthrough = passthrough;
        }
               	    	    	    		    	
	    /// <summary>
	    /// Follows each id with two spaces, so ids "a" and "b" render as "a  b  " with trailing
	    /// spaces. A null or empty list renders as nothing, and a null id inside the list adds only
	    /// the two spaces.
	    /// </summary>
	    public override string ToString() {
	        string ownerIdsString = string.Empty;
	        if (null != ownerIds) {
	            foreach (string ownerId in ownerIds) {
	                ownerIdsString = ownerIdsString + ownerId + "  ";
	            }
	        }
	        string retVal = "GetLeaderboardEntriesRequest: \n"
	            + "  leaderboardName: " + leaderboardName + "\n"
	            + "  ownerIds: " + ownerIdsString + "\n"
	            + "  type: " + type + "\n"
	            + "  passthrough: " + passthrough;
	        return retVal;
	    }
	}
}
