/*
 * Carries a request to set the isGroupOpen flag for one group identified by name and type, with an
 * optional passthrough.
 */
namespace zenmetor.Telbeto
{
	public class SetGroupStatusRequest : AbstractTelbetoMessage {
	    public string groupName	{ get; set; }
	    		
	    public string groupType	{ get; set; }
	    		
	    public bool isGroupOpen	{ get; set; }
	    	         
	 	/// <summary>
	 	/// Leaves passthrough null. The four-argument overload sets it.
	 	/// </summary>
	 	public SetGroupStatusRequest(string groupName, string groupType, bool isGroupOpen) {
	        this.groupName = groupName;
	        this.groupType = groupType;
            this.isGroupOpen = isGroupOpen;
	        passthrough = null;
	    }

	    public SetGroupStatusRequest(
	            string groupName, 
	            string groupType, 
	            bool isGroupOpen,
	            string passthrough) {
            this.groupName = groupName;
            this.groupType = groupType;
            this.isGroupOpen = isGroupOpen;
            this.passthrough = passthrough;
        }	    
	    	    	    		    		                    
	    /// <summary>
	    /// Prints isGroupOpen through bool.ToString, which gives "True" or "False" with a capital
	    /// letter.
	    /// </summary>
	    public override string ToString() {
	        string retVal = "SetGroupStatusRequest: \n"
	            + "  groupName: " + groupName + "\n"
	            + "  groupType: " + groupType + "\n"
	            + "  isGroupOpen: " + isGroupOpen + "\n"
	            + "  passthrough: " + passthrough;
	        return retVal;
	    }
	}
}
