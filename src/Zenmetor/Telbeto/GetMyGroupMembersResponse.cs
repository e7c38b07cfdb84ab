using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// One page of members plus paging totals for the group.
	/// </summary>
	public class GetMyGroupMembersResponse : AbstractTelbetoResponseMessage
{
	public GetMyGroupMembersResponse() {
	}

    /**a the requested GroupSummary object*/
    public GroupSummary group
    {
        get;
        set;
    }

    /**the current page number of group members */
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

    /// <summary>
    /// Gets or sets the total pages of this group. If a requested memberSize was larger
    /// than the actual member number of group, the total pages would be one.
    /// </summary>
    /// <value>
    /// The total pages.
    /// </value>
    public int totalPages
    {
        // For example, with memberSize 10 and 25 members the reply would hold totalPages 3 and
        // totalMemberSize 25.
        get;
        set;
    }

    /// <summary>
    /// Gets the total number of members in this group.
    /// </summary>
    /// <value>
    /// The total number of members.
    /// </value>
    public long totalMemberSize
    {
        // A long, unlike the int page counts.
        get;
        set;
    }
    
    /**a list of MyGroupMember objects, representing the group 
     *  membership*/
    public System.Collections.Generic.List<MyGroupMember> members
    {
        get;
        set;
    }

	public override string ToString() {
		string strMyGroupMembers = string.Empty;
		// Null-guarded; each member prints on its own line.
		if(null != members) {
		  foreach(MyGroupMember mbr in members) {
		     strMyGroupMembers += mbr + "\n";
		  }
		}
		string result = "GetMyGroupMembersResponse: " + 
		    "\n  group: " +
		    "\n" + group +
		    "\n  pageIndex: " + pageIndex +
		    "\n  memberSize: " + memberSize +
		    "\n  totalPages: " + totalPages +
		    "\n  totalMemberSize: " + totalMemberSize +
		    "\n  members: " + 
		    "\n" + strMyGroupMembers +
		    "\n  " + this.StatusToString();
		
		return result;
	}
}
}
