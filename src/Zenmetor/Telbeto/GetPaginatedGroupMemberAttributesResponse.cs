using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// One page of member attributes along with the group totals.
	/// </summary>
	public class GetPaginatedGroupMemberAttributesResponse : AbstractTelbetoResponseMessage
{
	public GetPaginatedGroupMemberAttributesResponse() {
	}

    /**the name of the specified group*/
    public string groupName
    {
        get;
        set;
    }

    /**the type of group that the specified group belongs to*/
    public string groupType
    {
        get;
        set;
    }
    
    /**a list of PlayerAndAttributes objects, representing the 
     *  requested attribues*/
    public System.Collections.Generic.List<PlayerAndAttributes> playersAndAttributes
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the maximum number {members} in the group, not just the number of Members in the
    /// current page.
    /// </summary>
    /// <value>
    /// The total size of the group 
    /// </value>
    public int totalSize
    {
        // Counts the whole group, not the current page; for example, 23 members with pageSize 10
        // give totalSize 23 and totalPages 3.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the total pages of the group members
    /// </summary>
    /// <value>
    /// The total pages
    /// </value>
    public int totalPages
    {
        get;
        set;
    }

	public override string ToString() {
		string strPlayersAndAttributes = string.Empty;
		// Skipped when playersAndAttributes was never set.
		if (playersAndAttributes != null)
		foreach(PlayerAndAttributes playerAndAttr in playersAndAttributes) {
		   strPlayersAndAttributes += playerAndAttr + "\n";
		}
		string result = "GetPaginatedGroupMemberAttributesResponse: " + 
		    "\n  groupName: " + groupName + 
		    "\n  groupType: " + groupType + 
		    "\n  playersAndAttributes: "+ 
		    "\n" + strPlayersAndAttributes + 
		    "  totalSize: " + totalSize +
		    "\n  totalPages: " + totalPages +
		    "\n  " + this.StatusToString();
		return result;
	}
}
}
