namespace zenmetor.Telbeto
{
	/// <summary>
	/// Asks for random groups of one type, within an optional size range.
	/// </summary>
	public class GetRandomGroupsRequest : AbstractTelbetoMessage
{
	public GetRandomGroupsRequest(
	    string groupType, 
	    int groupSizeMin, 
	    int groupSizeMax, 
	    int maxGroupsReturned) { 
	  // Neither constructor checks that groupSizeMin is at most groupSizeMax, and -1 marks either
	  // bound as open.
	  this.groupType = groupType;
         this.groupSizeMin = groupSizeMin;
	  this.groupSizeMax = groupSizeMax;
	  this.maxGroupsReturned = maxGroupsReturned;
         // The four-argument form sends no passthrough.
         passthrough = null;
	}

	public GetRandomGroupsRequest(
	    string groupType, 
	    int groupSizeMin, 
	    int groupSizeMax, 
	    int maxGroupsReturned,
	    string passthrough) { 
	  this.groupType = groupType;
         this.groupSizeMin = groupSizeMin;
	  this.groupSizeMax = groupSizeMax;
	  this.maxGroupsReturned = maxGroupsReturned;
         this.passthrough = passthrough;
	}

    /**specify the type of group that has been created by the host application*/
    public string groupType
    {
        get;
        set;
    }

    /**-1 if there is no minimum*/
    public int groupSizeMin
    {
        get;
        set;
    }
    
    /**-1 if there is no maximum*/
    public int groupSizeMax
    {
        get;
        set;
    }

    /**specify the size of the returned petition, -1 meaning unrestricted*/
    public int maxGroupsReturned
    {
        // For example, maxGroupsReturned 5 caps the reply at five groups, while -1 leaves it
        // unlimited.
        get;
        set;
    }

	public override string ToString() {
		string result = "GetRandomGroupsRequest: " + 
		    "\n  groupType: " + groupType + 
		    "\n  groupSizeMin: " + groupSizeMin + 
		    "\n  groupSizeMax: " + groupSizeMax + 
		    "\n  maxGroupsReturned: " + maxGroupsReturned +
		    "\n  passthrough: " + passthrough;

		return result;
	}
}
}
