/*
 * Carries a request to set attributes on several groups in one call, with each group's data held
 * in a GroupAttributes item, plus an optional passthrough.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class SetGroupAttributesForGroupsRequest : AbstractTelbetoMessage {
	    public List<GroupAttributes> groupsAndAttributes {get; set;}
	   	   		 		 		

        public SetGroupAttributesForGroupsRequest(
            List<GroupAttributes> groupsAndAttributes) {
            this.groupsAndAttributes = groupsAndAttributes;
            passthrough = null;
        }
     
        public SetGroupAttributesForGroupsRequest(
            List<GroupAttributes> groupsAndAttributes, 
            string passthrough) {
            this.groupsAndAttributes = groupsAndAttributes;
            this.passthrough = passthrough;
        }

	    /// <summary>
	    /// Follows each item's text with a newline, and one more newline precedes passthrough, so a
	    /// list of two items leaves a blank line before the passthrough line. An empty or null list
	    /// leaves the same blank line.
	    /// </summary>
	    public override string ToString() {
	        string contentString = string.Empty;
	        if (null != groupsAndAttributes) {
	            foreach (GroupAttributes groupAttributes in groupsAndAttributes) {
	                contentString = contentString + groupAttributes + "\n";
	            }
	        }
	        string retVal = "SetGroupAttributesForGroupsRequest: \n"
	            + "  groupsAndAttributes:\n"
	            + contentString
	            + "\n"
	            + "  passthrough: " + passthrough;
	        return retVal;
	    }
	}
}
