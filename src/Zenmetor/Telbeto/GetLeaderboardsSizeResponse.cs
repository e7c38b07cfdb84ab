/*
 * Holds the reply to a leaderboard-size request: a list of LeaderboardNameAndSize items and the
 * inherited status.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
public class GetLeaderboardsSizeResponse : AbstractTelbetoResponseMessage {
    public List<LeaderboardNameAndSize> leaderboardNamesAndSize { get; set; }

    		
 	public GetLeaderboardsSizeResponse() {
    }
    	    		    		                                
    /// <summary>
    /// Each item contributes its own ToString plus a newline, in list order. A null list
    /// contributes nothing, leaving just the header and status lines.
    /// </summary>
    public override string ToString() {
        string contentString = string.Empty;
        if (null != leaderboardNamesAndSize) {
            foreach (LeaderboardNameAndSize leaderboardNameAndSize in leaderboardNamesAndSize) {
                contentString = contentString + leaderboardNameAndSize + "\n";
            }
        }
        string retVal ="GetLeaderboardsSizeResponse: \n"
            + "  leaderboardNamesAndSize: \n" + contentString 
            + "  " + StatusToString();	        
        return retVal;
    }
}
}
