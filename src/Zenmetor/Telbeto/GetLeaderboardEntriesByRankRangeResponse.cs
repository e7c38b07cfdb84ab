/*
 * Holds the reply to a rank-range query: the leaderboard name, the returned entries and a
 * totalEntries count, followed by the inherited status text.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
public class GetLeaderboardEntriesByRankRangeResponse : AbstractTelbetoResponseMessage {
    public string leaderboardName {	get; set; }
    		
    public List<RankedLeaderboardEntry> entries { get; set; }
    	    		
    public long totalEntries { get; set; }
    
    		
 	public GetLeaderboardEntriesByRankRangeResponse() {
    }

    	    		    		                                
    /// <summary>
    /// Appends each entry's own ToString output followed by a newline. A null list and an empty
    /// list both give an empty entries block, so the log cannot tell them apart.
    /// </summary>
    public override string ToString() {
        string contentString = string.Empty;
        if (null != entries) {
            foreach (RankedLeaderboardEntry entry in entries) {
                contentString = contentString + entry + "\n";
            }
        }
        string retVal ="GetLeaderboardEntriesByRankRangeResponse: \n"
            + "  leaderboardName: " + leaderboardName + "\n"
            + "  entries: \n" + contentString
            + "  totalEntries: " + totalEntries + "\n"
            + "  " + StatusToString();	        
        return retVal;
    }
}
}
