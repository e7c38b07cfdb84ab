/*
 * Holds the reply to a subscription request: one GroupDescriptorWithStatus per group and the
 * inherited overall status.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
public class SubscribeToGroupNotificationsResponse : AbstractTelbetoResponseMessage {
    public List<GroupDescriptorWithStatus> groupsWithStatus	{ get; set; }
        	   	   		    		    	    		    		    		    		
 	public SubscribeToGroupNotificationsResponse() {
    }
    
    /// <summary>
    /// The header ends with a newline and a space, so the first group's text begins one space in
    /// while later groups start at the line edge.
    /// </summary>
    public override string ToString() {
        string contentString = string.Empty;
        if (null != groupsWithStatus) {
            foreach (GroupDescriptorWithStatus group in groupsWithStatus) {
                contentString = contentString + group + "\n";
            }
        }
        string retVal ="SubscribeToGroupNotificationsResponse: \n"
            + "  groupsWithStatus:\n " 
            + contentString
            + "\n"	            	            
            + "  " + StatusToString();	        
        return retVal;
    }
}
}
