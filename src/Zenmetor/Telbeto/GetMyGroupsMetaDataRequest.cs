using zenmetor.Telbeto;

namespace zenmetor.Telbeto 
{
	/// <summary>
	/// Paged request for metadata of the player's own groups.
	/// </summary>
	public class GetMyGroupsMetaDataRequest: AbstractTelbetoMessage
{
	public GetMyGroupsMetaDataRequest(
	    int pageIndex, 
	    int pageSize) { 
	    this.pageIndex = pageIndex;
            this.pageSize = pageSize;
          // The two-argument form sends no passthrough.
          passthrough = null;
	}

	public GetMyGroupsMetaDataRequest(
	    int pageIndex,
	    int pageSize,
	    string passthrough) { 
	    // pageIndex and pageSize are not range-checked, even though the property note requires
	    // pageSize to be at least 1.
	    this.passthrough = passthrough;
	    this.pageIndex = pageIndex;
          this.pageSize = pageSize;
	}

    /// <summary>
    /// the page number of groups to return in the query.  The page number is 0-based.
    /// Therefore, the first request should be made with a pageNumber of 0.
    /// </summary>
    public int pageIndex
    {
        get;
        set;
    }

    /// <summary>
    /// the page size (the number, which is greater or equal to 1, of groups to be retrieved).
    /// </summary>
    public int pageSize
    {
        get;
        set;
    }
    
	public override string ToString() {
		string result = "GetMyGroupsMetaDataRequest: " + 
		    "\n  pageIndex: " + pageIndex + 
		    "\n  pageSize: " + pageSize + 
		    "\n  passthrough: " + passthrough;

		return result;
	} 
}
}
