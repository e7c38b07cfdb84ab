/*
 * Holds the reply to an unsubscribe request: one GroupDescriptorWithStatus per group and the
 * inherited overall status.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
public class UnsubscribeFromGroupNotificationsResponse : AbstractTelbetoResponseMessage {
    public List<GroupDescriptorWithStatus> groupsWithStatus { get; set; } 
    		
 	public UnsubscribeFromGroupNotificationsResponse() {
    }            		    
    
    /// <summary>
    /// Unlike the subscribe reply, the header has no trailing space, so every group starts at the
    /// line edge. A blank line precedes the status.
    /// </summary>
    public override string ToString() {
        string contentString = string.Empty;
        if (null != groupsWithStatus) {
            foreach (GroupDescriptorWithStatus group in groupsWithStatus) {
                contentString = contentString + group + "\n";
            }
        }
        string retVal = "UnsubscribeFromGroupNotificationsResponse: \n"
            + "  groupsWithStatus:\n" 
            + contentString
            + "\n"	            	            
            + "  " + StatusToString();	        
        return retVal;
    }
}
}
