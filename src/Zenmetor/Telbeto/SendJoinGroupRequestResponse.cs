/*
 * Holds the reply to a join-group request: the group name and type, a JoinGroupRequestStatus value
 * in requestStatus, and the inherited status.
 */
namespace zenmetor.Telbeto
{	
	public class SendJoinGroupRequestResponse : AbstractTelbetoResponseMessage {
        public string groupName	{ get; set; }
        		
        public string groupType	{ get; set; }
        		
        public JoinGroupRequestStatus requestStatus	{ get; set; }
	
	 	public SendJoinGroupRequestResponse() {
	    }
	          	        		                    
	    /// <summary>
	    /// Prints requestStatus through its own enum ToString, on a line separate from the overall
	    /// status text added last.
	    /// </summary>
	    public override string ToString() {
	        string retVal ="SendJoinGroupRequestResponse: \n"
	            + "  groupName: " + groupName + "\n"
	            + "  groupType: " + groupType + "\n"
	            + "  requestStatus: " + requestStatus + "\n"	            	            
	            + "  " + StatusToString();	        
	        return retVal;
	    }
    }
}
