using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// One page of the player's group metadata.
	/// </summary>
	public class GetMyGroupsMetaDataResponse : AbstractTelbetoResponseMessage
{
	public GetMyGroupsMetaDataResponse() {
	}

    /// <summary>
    /// the current page number of result groups
    /// </summary>
    public int pageIndex
    {
        // The reply echoes paging values next to the group list; the list can be shorter than
        // pageSize.
        get;
        set;
    }

    /// <summary>
    /// the maximum number of groups to be returned with this request
    /// </summary>
    public int pageSize
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the groups that the user is in.
    /// </summary>
    /// <value>
    /// The groups that the user is in.
    /// </value>
    public System.Collections.Generic.List<GroupMetaData> groups
    {
        get;
        set;
    }

	public override string ToString() {
		string strGroups = string.Empty;
		// A null groups list logs as an empty section.
		if(null != groups) {
		  foreach(GroupMetaData group in groups) {
		     strGroups += group + "\n";
		  }
		}
		string result = "GetMyGroupsMetaDataResponse: " +
		    "\n  pageIndex: " + pageIndex +
		    "\n  pageSize: " + pageSize +
		    "\n  groups: " + 
		    "\n" + strGroups +
		    "\n  " + this.StatusToString();
		return result;
	}
}
}
