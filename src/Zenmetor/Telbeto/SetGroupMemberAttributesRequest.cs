/*
 * Carries a request to set a list of PlayerAttribute values on chosen members of one group, given
 * as player ids, with an optional passthrough. Besides the two full constructors, a parameterless
 * one lets the setters fill the object later. ToString flattens the ids onto one line and puts
 * each attribute on its own line.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class SetGroupMemberAttributesRequest : AbstractTelbetoMessage {
	    public string groupName	{ get; set; }
	    		
	    public string groupType	{ get; set; }
	   
        public List<string> playerIds { get; set; }
        
        public List<PlayerAttribute> attributes{get; set;}
	   	   		 		 		

        public SetGroupMemberAttributesRequest(
            string groupName, 
            string groupType, 
            List<string> playerIds,
            List<PlayerAttribute> attributes) {
            this.groupName = groupName;
            this.groupType = groupType;
            this.playerIds = playerIds;
            this.attributes = attributes;
            passthrough = null;
        }

        public SetGroupMemberAttributesRequest(
            string groupName, 
            string groupType, 
            List<string> playerIds,
            List<PlayerAttribute> attributes,
            string passthrough) {
            this.groupName = groupName;
            this.groupType = groupType;
            this.playerIds = playerIds;
            this.attributes = attributes;
            this.passthrough = passthrough;
        }
	    	    	 	
 	    /// <summary>
 	    /// The four properties declared here stay null.
 	    /// </summary>
 	    public SetGroupMemberAttributesRequest() {
	    }	    		    	
	    	    	    		    	
	    /// <summary>
	    /// Joins ids with a single space plus a trailing one, so ["p1", "p2"] gives "p1 p2 ". Each
	    /// attribute gets a newline, plus one extra at the end, which leaves a blank line before
	    /// passthrough.
	    /// </summary>
	    public override string ToString() {
	        string playerIdsString = string.Empty;
	        if (null != playerIds) {
	            foreach (string playerId in playerIds) {
	                playerIdsString = playerIdsString + playerId + " ";
	            }
	        }
	        
	        string attributesString = string.Empty;
	        if (null != attributes) {
	            foreach (PlayerAttribute attribute in attributes) {
	                attributesString = attributesString + attribute + "\n";
	            }
	        }
	        string retVal = "SetGroupMemberAttributesRequest: \n"
	            + "  groupName: " + groupName + "\n"
	            + "  groupType: " + groupType + "\n"
	            + "  playerIds: " + playerIdsString + "\n"
	            + "  attributes: \n" + attributesString + "\n" 
	            + "  passthrough: " + passthrough;
	        return retVal;
	    }
	}
}
