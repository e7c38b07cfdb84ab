/*
 * Carries a request to set a list of PlayerAttribute values within one group, named by name and
 * type, with an optional passthrough. Unlike SetGroupMemberAttributesRequest, it names no player
 * ids. A parameterless constructor allows filling it through the setters.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class SetMyGroupMemberAttributesRequest : AbstractTelbetoMessage {
	    public string groupName	{ get; set; }
	    		
	    public string groupType	{ get; set; }
        	    		
	    public List<PlayerAttribute> attributes{get; set;}
	   	   		 		 		

        public SetMyGroupMemberAttributesRequest(
            string groupName, 
            string groupType, 
            List<PlayerAttribute> attributes) {
            this.groupName = groupName;
            this.groupType = groupType;
            this.attributes = attributes;
            passthrough = null;
        }
         

        public SetMyGroupMemberAttributesRequest(
                string groupName, 
                string groupType, 
                List<PlayerAttribute> attributes,
                string passthrough) {
            this.groupName = groupName;
            this.groupType = groupType;
            this.attributes = attributes;
            this.passthrough = passthrough;
        }
	    
 	    /// <summary>
 	    /// Leaves groupName, groupType and attributes null for the setters to fill.
 	    /// </summary>
 	    public SetMyGroupMemberAttributesRequest() {
	    }

	    	    	    		    	
	    /// <summary>
	    /// Puts attributes one per line, then an extra newline, so even an empty or null list
	    /// leaves a blank line before passthrough.
	    /// </summary>
	    public override string ToString() {
	        string attributesString = string.Empty;
	        if (null != attributes) {
	            foreach (PlayerAttribute attribute in attributes) {
	                attributesString = attributesString + attribute + "\n";
	            }
	        }
	        string retVal = "SetMyGroupMemberAttributesRequest: \n"
	            + "  groupName: " + groupName + "\n"
	            + "  groupType: " + groupType + "\n"
	            + "  attributes: \n" + attributesString + "\n" 
	            + "  passthrough: " + passthrough;
	        return retVal;
	    }
	}
}
