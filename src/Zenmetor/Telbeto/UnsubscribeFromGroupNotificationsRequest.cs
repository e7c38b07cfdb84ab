/*
 * Carries a request to unsubscribe from notifications for a list of GroupDescriptor items, with an
 * optional passthrough set by the second constructor.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto {
	public class UnsubscribeFromGroupNotificationsRequest : AbstractTelbetoMessage {
	    public List<GroupDescriptor> groups	{ get; set; }
	    		 		 		

        public UnsubscribeFromGroupNotificationsRequest(List<GroupDescriptor> groups) {
            this.groups = groups;
            passthrough = null;
        }

        public UnsubscribeFromGroupNotificationsRequest(List<GroupDescriptor> groups, string passthrough) {
            this.groups = groups;
            this.passthrough = passthrough;
        }
	    	    	    		    	
	    /// <summary>
	    /// The first descriptor follows "groups: " on the same line and the rest take a line each.
	    /// A trailing extra newline leaves a blank line before passthrough.
	    /// </summary>
	    public override string ToString() {
	        string contentString = string.Empty;
	        if (null != groups) {
	            foreach (GroupDescriptor group in groups) {
	                contentString = contentString + group + "\n";
	            }
	        }
	        string retVal = "UnsubscribeFromGroupNotificationsRequest: \n"
	            + "  groups: " + contentString
	            + "\n"
	            + "  passthrough: " + passthrough;
	        return retVal;
	    }
	}
}
