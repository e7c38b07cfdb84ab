/*
 * Holds the reply to an owner-id entry lookup: the leaderboard name, the returned entries and the
 * inherited status, all rendered by ToString.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
public class GetLeaderboardEntriesResponse : AbstractTelbetoResponseMessage {
    public string leaderboardName {	get; set; }
    		
    public List<RankedLeaderboardEntry> entries { get; set; }

    		
 	public GetLeaderboardEntriesResponse() {
    }
    	    		    		                                
    /// <summary>
    /// Lists entries one per line in list order. A null list is treated the same as an empty one.
    /// </summary>
    public override string ToString() {
        string contentString = string.Empty;
        if (null != entries) {
            foreach (RankedLeaderboardEntry entry in entries) {
                contentString = contentString + entry + "\n";
            }
        }
        string retVal ="GetLeaderboardEntriesResponse: \n"
            + "  leaderboardName: " + leaderboardName + "\n"
            + "  entries: \n" + contentString
            + "  " + StatusToString();	        
        return retVal;
    }
}
}
