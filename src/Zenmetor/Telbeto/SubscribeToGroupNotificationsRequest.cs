/*
 * Carries a request to subscribe to notifications for a list of groups, each given as a
 * GroupDescriptor, with an optional passthrough set by the second constructor.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public class SubscribeToGroupNotificationsRequest : AbstractTelbetoMessage {
	    public List<GroupDescriptor> groups	{ get; set; }
	    	    		    		    	    		    		    	    		 		 		
	 	public SubscribeToGroupNotificationsRequest(List<GroupDescriptor> groups) {
	        this.groups = groups;
	        passthrough = null;
	    }

	    public SubscribeToGroupNotificationsRequest(List<GroupDescriptor> groups, string passthrough) {
            this.groups = groups;
            this.passthrough = passthrough;
        }
	    	    	    		    	
	    /// <summary>
	    /// Prints each descriptor on its own line, and a further newline leaves a blank line before
	    /// passthrough, even for a null list.
	    /// </summary>
	    public override string ToString() {
	        string contentString = string.Empty;
	        if (null != groups) {
	            foreach (GroupDescriptor group in groups) {
	                contentString = contentString + group + "\n";
	            }
	        }
	        string retVal = "SubscribeToGroupNotificationsRequest: \n"
	            + "  groups: \n" + contentString
	            + "\n"
	            + "  passthrough: " + passthrough;
	        return retVal;
	    }
	}
}
