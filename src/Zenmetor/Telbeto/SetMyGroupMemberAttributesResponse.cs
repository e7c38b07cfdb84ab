/*
 * Holds the reply to the member-attribute request that names no player: the group name and type, a
 * single PlayerInfo in memberInfo, and the inherited status.
 */
namespace zenmetor.Telbeto
{	
	public class SetMyGroupMemberAttributesResponse : AbstractTelbetoResponseMessage {
	    public string groupName	{ get; set; }
	    		
	    public string groupType	{ get; set; }
	   	   	   	   	   	   	   		
	    public PlayerInfo memberInfo { get; set; }
	    		
	 	public SetMyGroupMemberAttributesResponse() {
	    }
	          	        		                    
	    /// <summary>
	    /// The memberInfo text starts on its own line. A null memberInfo leaves an empty line in
	    /// its place.
	    /// </summary>
	    public override string ToString() {
	        string retVal ="SetMyGroupMemberAttributesResponse: \n"
	            + "  groupName: " + groupName + "\n"
	            + "  groupType: " + groupType + "\n"
                + "  memberInfo: \n" + memberInfo + "\n"
	            + "  " + StatusToString();	        
	        return retVal;
	    }
    }
}
