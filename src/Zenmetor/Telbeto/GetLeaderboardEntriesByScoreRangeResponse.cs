/*
 * Holds the reply to a score-range query: the leaderboard name, one page of entries, the paging
 * figures page, pageSize and totalPages, the totalEntries count and the inherited status.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
public class GetLeaderboardEntriesByScoreRangeResponse : AbstractTelbetoResponseMessage {
    public string leaderboardName {	get; set; }
    		
    public List<RankedLeaderboardEntry> entries { get; set; }
    		
    public int page	{ get; set; }
    	    		
    public int pageSize { get; set; }
    	    		
    public int totalPages { get; set; }
    	    		
    public long totalEntries { get; set; }
    
    	   	   			
 	public GetLeaderboardEntriesByScoreRangeResponse() {
    }
    	    		    		                                
    /// <summary>
    /// Joins entries by appending each one's ToString and a newline. With three entries the block
    /// has three lines; with none, or with a null list, it is empty while the paging lines still
    /// print.
    /// </summary>
    public override string ToString() {
        string contentString = string.Empty;
        if (null != entries) {
            foreach (RankedLeaderboardEntry entry in entries) {
                contentString = contentString + entry + "\n";
            }
        }
        string retVal ="GetLeaderboardEntriesByScoreRangeResponse: \n"
            + "  leaderboardName: " + leaderboardName + "\n"
            + "  entries: \n" + contentString
            + "  page: " + page + "\n"
            + "  pageSize: " + pageSize + "\n"
            + "  totalPages: " + totalPages + "\n"
            + "  totalEntries: " + totalEntries + "\n"
            + "  " + StatusToString();	        
        return retVal;
    }
}
}
