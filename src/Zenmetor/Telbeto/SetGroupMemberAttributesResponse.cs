/*
 * Holds the reply to a member attribute update: the group name and type, a members list of
 * PlayerInfo items, and the inherited status.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{	
	public class SetGroupMemberAttributesResponse : AbstractTelbetoResponseMessage {
	    public string groupName	{ get; set; }
	    		
	    public string groupType	{ get; set; }
	   	   	   	   	   	   	   		
	    public List<PlayerInfo> members { get; set; }
	    		
	 	public SetGroupMemberAttributesResponse() {
	    }
	          	        		                    
	    /// <summary>
	    /// Prints members one per line, followed by a blank line before the status. The blank line
	    /// also appears when members is null.
	    /// </summary>
	    public override string ToString() {
	        string memberString = string.Empty;
	        if (null != members) {
	            foreach (PlayerInfo member in members) {
	                memberString = memberString + member + "\n";
	            }
	        }
	        string retVal ="SetGroupMemberAttributesResponse: \n"
	            + "  groupName: " + groupName + "\n"
	            + "  groupType: " + groupType + "\n"
                + "  members: \n" + memberString + "\n"
	            + "  " + StatusToString();	        
	        return retVal;
	    }
    }
}
