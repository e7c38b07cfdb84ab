/*
 * Carries a request to join a group identified by name and type, with a maximum group size, an
 * optional expiry in milliseconds and an optional passthrough. Four constructors cover each
 * combination of expiry and passthrough being given. The ones without an expiry store null rather
 * than zero, so an absent expiry stays distinct from a zero one. ToString prints every field for
 * logging.
 */
namespace zenmetor.Telbeto
{
	public class SendJoinGroupRequestRequest : AbstractTelbetoMessage {
	    public string groupName	{ get; set; }
	    		
	    public string groupType	{ get; set; }
	    		
	    public int maxGroupSize	{ get; set; }
	    		
	    public long? expirationInMillis	{ get; set; }
	    
	 	public SendJoinGroupRequestRequest(string groupName, string groupType, int maxGroupSize) {
	        this.groupName = groupName;
	        this.groupType = groupType;
	        this.maxGroupSize = maxGroupSize;
            expirationInMillis = null;
            passthrough = null;
	    }

	    /// <summary>
	    /// The fourth argument's type separates this overload from the long one: a string or a null
	    /// literal selects this one, and a numeric value selects the expiry overload.
	    /// </summary>
	    public SendJoinGroupRequestRequest(
                string groupName, 
                string groupType, 
                int maxGroupSize,
                string passthrough) {
            this.groupName = groupName;
            this.groupType = groupType;
            this.maxGroupSize = maxGroupSize;
            this.expirationInMillis = null;
            this.passthrough = passthrough;
        }
        
        public SendJoinGroupRequestRequest(
                string groupName, 
                string groupType, 
                int maxGroupSize,
                long expirationInMillis) {
            this.groupName = groupName;
            this.groupType = groupType;
            this.maxGroupSize = maxGroupSize;
            this.expirationInMillis = expirationInMillis;
            passthrough = null;
        }

        public SendJoinGroupRequestRequest(
            string groupName, 
            string groupType, 
            int maxGroupSize,
            long expirationInMillis,
            string passthrough) {
            this.groupName = groupName;
            this.groupType = groupType;
            this.maxGroupSize = maxGroupSize;
            this.expirationInMillis = expirationInMillis;
            this.passthrough = passthrough;
        }    
	    	    	    		    		                    
	    /// <summary>
	    /// A null expirationInMillis concatenates as empty text, so the line reads
	    /// "expirationInMillis: " with no value. A value of 60000 prints as "60000".
	    /// </summary>
	    public override string ToString() {
	        string retVal = "SendJoinGroupRequestRequest: \n"
	            + "  groupName: " + groupName + "\n"
	            + "  groupType: " + groupType + "\n"
	            + "  maxGroupSize: " + maxGroupSize + "\n"
	            + "  expirationInMillis: " + expirationInMillis + "\n"
	            + "  passthrough: " + passthrough;
	        return retVal;
	    }
	}
}
