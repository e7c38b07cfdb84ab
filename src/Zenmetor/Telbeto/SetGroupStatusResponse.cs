/*
 * Holds the reply to a group status change: the group name and type followed by the inherited
 * status text, each on its own line in ToString.
 */
namespace zenmetor.Telbeto
{	
	public class SetGroupStatusResponse : AbstractTelbetoResponseMessage {
	    public string groupName	{ get; set; }
	    		
	    public string groupType	{ get; set; }
	   	   
	 	public SetGroupStatusResponse() {
	    }
	          	        		                    
	    public override string ToString() {
	        string retVal ="SetGroupStatusResponse: \n"
	            + "  groupName: " + groupName + "\n"
	            + "  groupType: " + groupType + "\n"	            
	            + "  " + StatusToString();	        
	        return retVal;
	    }
    }
}
