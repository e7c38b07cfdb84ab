namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for member attributes of a group; a null playerIds or attributeNames carries a
	/// meaning of its own, as the property notes say.
	/// </summary>
	public class GetGroupMemberAttributesRequest : AbstractTelbetoMessage
{
	public GetGroupMemberAttributesRequest(string groupName, string groupType, System.Collections.Generic.List<string> playerIds, System.Collections.Generic.List<string> attributeNames) { 
	  this.groupName = groupName;
            this.groupType = groupType;
	  this.playerIds = playerIds;
	  this.attributeNames = attributeNames;
          // The shorter overload sets passthrough to null explicitly.
          passthrough = null;
	}

	public GetGroupMemberAttributesRequest(string groupName, string groupType, System.Collections.Generic.List<string> playerIds, System.Collections.Generic.List<string> attributeNames, string passthrough) { 
	  this.groupName = groupName;
            this.groupType = groupType;
	  this.playerIds = playerIds;
	  this.attributeNames = attributeNames;
          this.passthrough = passthrough;
	}

	/// <summary>
	/// Parameterless form leaves both lists null, which the property notes read as the requester
	/// only and all attribute names.
	/// </summary>
	public GetGroupMemberAttributesRequest() {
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

    /**a list of playerIds whose attributes we want to retrieve,
     *  if null then use the requesting playerId from the message header*/
    public System.Collections.Generic.List<string> playerIds
    {
        get;
        set;
    }
    
    /**a list of attribute names whose values we desire to retrieve, if 
     *  null then use all attribute-names */
    public System.Collections.Generic.List<string> attributeNames
    {
        get;
        set;
    }

	public override string ToString() {
	  // Null lists print as blank, so a null list and an empty list give the same log text.
	  string strPlayerIds = string.Empty;
	  string strAttributeNames = string.Empty;
	  if(null != playerIds)
	  {
        foreach(string ids in playerIds) {
	        strPlayerIds += ids + " ";
	    }
	  }

	  if(null != attributeNames) {
		foreach(string names in attributeNames) {
	        strAttributeNames += names + " ";
	    }
        }
		string result = "GetGroupMemberAttributesRequest: " + 
		    "\n  groupName: " + groupName + 
		    "\n  groupType: " + groupType + 
		    "\n  playerIds: " + strPlayerIds + 
		    "\n  attributeNames: " + strAttributeNames +
		    "\n  passthrough: " + passthrough;

		return result;
	} 
}
}
