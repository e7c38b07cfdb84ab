/*
 * Carries a request to set a list of GroupAttribute values on one group identified by name and
 * type, with an optional passthrough. The two constructors differ only in passthrough, and
 * ToString lists each attribute on its own line.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class SetGroupAttributesRequest : AbstractTelbetoMessage {
	    public string groupName	{ get; set; }
	    		
	    public string groupType	{ get; set; }
	    		
	    public List<GroupAttribute> attributes{get; set;}
	   	   		 		 		
	 	public SetGroupAttributesRequest(
	            string groupName, 
	            string groupType, 
	            List<GroupAttribute> attributes) {
	        this.groupName = groupName;
	        this.groupType = groupType;
	        this.attributes = attributes;
	        passthrough = null;
	    }

	    public SetGroupAttributesRequest(
            string groupName, 
            string groupType, 
            List<GroupAttribute> attributes,
            string passthrough) {
            this.groupName = groupName;
            this.groupType = groupType;
            this.attributes = attributes;
            this.passthrough = passthrough;
        }
	    	    	    		    	
	    /// <summary>
	    /// An extra newline follows the attribute lines. With one attribute the output shows that
	    /// attribute, a blank line, then the passthrough line; a null list still produces the blank
	    /// line.
	    /// </summary>
	    public override string ToString() {
	        string contentString = string.Empty;
	        if (null != attributes) {
	            foreach (GroupAttribute attribute in attributes) {
	                contentString = contentString + attribute + "\n";
	            }
	        }
	        string retVal = "SetGroupAttributesRequest: \n"
	            + "  groupName: " + groupName + "\n"
	            + "  groupType: " + groupType + "\n"
	            + "  attributes: \n" 
	            + contentString
	            + "\n"
	            + "  passthrough: " + passthrough;
	        return retVal;
	    }
	}
}
