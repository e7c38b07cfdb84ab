/*
 * Holds the reply to a multi-group attribute update: a list of GroupAttributes and the inherited
 * status.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{	
	public class SetGroupAttributesForGroupsResponse : AbstractTelbetoResponseMessage {
	    public List<GroupAttributes> groupsAndAttributes {get; set;}
	   	   	   	   	   	   		 		 		
	 	public SetGroupAttributesForGroupsResponse() {
	    }
	    
	    /// <summary>
	    /// Lists items one per line, then adds an extra newline, so a blank line always separates
	    /// the list from the status line, even when the list is null.
	    /// </summary>
	    public override string ToString() {
	        string contentString = string.Empty;
	        if (null != groupsAndAttributes) {
	            foreach (GroupAttributes groupAttributes in groupsAndAttributes) {
	                contentString = contentString + groupAttributes + "\n";
	            }
	        }
	        string retVal ="SetGroupAttributesForGroupsResponse: \n"
	            + "  groupsAndAttributes:\n" 
	            + contentString
	            + "\n"	            	            
	            + "  " + StatusToString();	        
	        return retVal;
	    }
    }
}
