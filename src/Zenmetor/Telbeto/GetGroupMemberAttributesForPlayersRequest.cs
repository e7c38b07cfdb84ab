/*
 * Carries a request for named attribute values of listed players in one group, picked by group
 * name and type. The two filled constructors differ only in passthrough, a field held in the
 * AbstractTelbetoMessage base. The empty constructor leaves every field to be set afterwards.
 * ToString turns the fields into text with one labelled line each.
 */
namespace zenmetor.Telbeto
{
 public class GetGroupMemberAttributesForPlayersRequest: AbstractTelbetoMessage
{
	/// <summary>
	/// Stores the caller's list references without copying them, so later edits to those lists show
	/// up in this request and in its ToString output.
	/// </summary>
	public GetGroupMemberAttributesForPlayersRequest(string groupName, string groupType, System.Collections.Generic.List<string> playerIds, System.Collections.Generic.List<string> attributeNames) { 
	    this.groupName = groupName;
            this.groupType = groupType;
	    this.playerIds = playerIds;
	    this.attributeNames = attributeNames;
            passthrough = null;
	}

	public GetGroupMemberAttributesForPlayersRequest(string groupName, string groupType, System.Collections.Generic.List<string> playerIds, System.Collections.Generic.List<string> attributeNames, string passthrough) { 
	    this.groupName = groupName;
            this.groupType = groupType;
	    this.playerIds = playerIds;
	    this.attributeNames = attributeNames;
            this.passthrough = passthrough;
	}

	/// <summary>
	/// Leaves every property null until the caller sets it.
	/// </summary>
	public GetGroupMemberAttributesForPlayersRequest() {
	}

    /**the name of the containing group*/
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
    
    /**a list of playerId's whose attributes we want to retrieve*/
    public System.Collections.Generic.List<string> playerIds
    {
        get;
        set;
    }

    /**a list of attribute names whose values we desire to retrieve*/
    public System.Collections.Generic.List<string> attributeNames
    {
        get;
        set;
    }

	public override string ToString() {
	  string strPlayerIds = string.Empty;
	  string strAttributeNames = string.Empty;
	  // A null list prints as an empty value. Otherwise each id is followed by one space, so
	  // ["p1","p2"] becomes "p1 p2 ", and a null entry adds only the space.
	  if(null != playerIds) {
	    foreach(string IDs in playerIds) {
	        strPlayerIds += IDs + " ";
	    }
	  }

	  // Attribute names follow the same rule as the ids above.
	  if(null != attributeNames) {
	    foreach(string Names in attributeNames) {
	        strAttributeNames += Names + " ";
	    }
	  }
		string result = "GetGroupMemberAttributesForPlayersRequest: " + 
		    "\n  groupName: " + groupName + 
		    "\n  groupType: " + groupType + 
		    "\n  playerIds: " + strPlayerIds + 
		    "\n  attributeNames: " + strAttributeNames + 
		    "\n  passthrough: " + passthrough;

		return result;
	}
}
}
