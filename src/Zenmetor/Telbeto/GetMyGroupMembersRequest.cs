namespace zenmetor.Telbeto
{
	/// <summary>
	/// Paged request for members of one of the player's groups.
	/// </summary>
	public class GetMyGroupMembersRequest: AbstractTelbetoMessage
{
	public GetMyGroupMembersRequest(
	    string groupName, 
	    string groupType, 
	    int pageIndex,
	    int memberSize) { 
	  // Neither constructor checks pageIndex or memberSize, so negative or zero values are sent
	  // unchanged.
	  this.groupName = groupName;
         this.groupType = groupType;
	    this.pageIndex = pageIndex;
          this.memberSize = memberSize;
         // The four-argument form leaves passthrough null.
         passthrough = null;
	}	

	/// <summary>
	/// Get all members of the specified user's group
	/// </summary>
	/// <param name='groupName'>
	/// Group name that the request is for
	/// </param>
	/// <param name='groupType'>
	/// Group type that the request is for
	/// </param>
	/// <param name='passthrough'>
	/// Passing back whatever data from the client
	/// </param>
	/// <param name='pageIndex'>
	/// Request a specific page
	/// </param>
	/// <param name='memberSize'>
	/// Limit the number of member objects to be retrieved per page
	/// </param>
	public GetMyGroupMembersRequest(
	    string groupName, 
	    string groupType, 
	    string passthrough,
	    int pageIndex,
	    int memberSize) { 
	  // Here passthrough comes before the paging ints, unlike the usual last-position overloads,
	  // so argument order must be watched.
	  this.groupName = groupName;
         this.groupType = groupType;
	    this.pageIndex = pageIndex;
          this.memberSize = memberSize;
	  this.passthrough = passthrough;
	}

    /**the name of the group containing the player*/
    public string groupName
    {
        get;
        set;
    }

    /**the type name of the group containing the player*/
    public string groupType
    {
        get;
        set;
    }

    /// <summary>
    /// the current page number of group members; the page index is 0-based.
    /// Therefore, the first request should be made with a pageIndex of 0.
    /// </summary>
    public int pageIndex
    {
        get;
        set;
    }

    /// <summary>
    /// the maximum number of group member summaries to be returned with this request.
    /// </summary>
    public int memberSize
    {
        get;
        set;
    }
    
	public override string ToString() {
		string result = "GetMyGroupMembersRequest: " + 
		    "\n  groupName: "+ groupName + 
		    "\n  groupType: "+ groupType + 
		    "\n  pageIndex: "+ pageIndex + 
		    "\n  memberSize: "+ memberSize + 
		    "\n  passthrough: "+ passthrough;

		return result;
	}
}
}
