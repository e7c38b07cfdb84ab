/*
 * Holds the reply to a single-group attribute update: the group name and type plus the inherited
 * status, which ToString renders on separate lines.
 */
namespace zenmetor.Telbeto
{	
	public class SetGroupAttributesResponse : AbstractTelbetoResponseMessage {
	    public string groupName	{ get; set; }
	    		
	    public string groupType	{ get; set; }
	    		
	 	public SetGroupAttributesResponse() {
	    }
	          	        		                    
	    public override string ToString() {
	        string retVal ="SetGroupAttributesResponse: \n"
	            + "  groupName: " + groupName + "\n"
	            + "  groupType: " + groupType + "\n"
	            + "  " + StatusToString();	        
	        return retVal;
	    }
    }
}
