/*
 * Holds the reply to a leaderboard delta request. ToString renders the leaderboard name, then the
 * status text from the inherited StatusToString.
 */
namespace zenmetor.Telbeto
{
public class ApplyDeltaToLeaderboardEntryResponse : AbstractTelbetoResponseMessage {
    public string leaderboardName	{ get; set; } 
    		
 	public ApplyDeltaToLeaderboardEntryResponse() {
    }            		    
    
    public override string ToString() {
        string retVal ="ApplyDeltaToLeaderboardEntryResponse: \n"
            + "  leaderboardName: " + leaderboardName + "\n"	            
            + "  " + StatusToString();	        
        return retVal;
    }
}
}
