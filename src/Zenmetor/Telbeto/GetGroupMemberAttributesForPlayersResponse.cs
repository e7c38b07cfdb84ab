using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Reply listing each member's requested attributes for one group.
	/// </summary>
	public class GetGroupMemberAttributesForPlayersResponse : AbstractTelbetoResponseMessage
{
	public GetGroupMemberAttributesForPlayersResponse() {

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
    
    /**the list of player and attributes that make up this group*/
    public System.Collections.Generic.List<PlayerAndAttributes> playersAndAttributes
    {
        get;
        set;
    }


	/// <summary>
	/// ToString lists no players and attributes
	/// when the list was never set.
	/// </summary>
	public override string ToString() {
		string strPlayersAndAttributes = string.Empty;
		if (playersAndAttributes != null) {
		foreach(PlayerAndAttributes playerAndAttr in playersAndAttributes) {
		    strPlayersAndAttributes += playerAndAttr + "\n";
		}
		}
		string result = "GetGroupMemberAttributesForPlayersResponse: " + 
		    "\n  groupName: " + groupName + 
		    "\n  groupType: " + groupType + 
		    "\n  playersAndAttributes: "+ 
		    "\n" + strPlayersAndAttributes + 
		    "  " + this.StatusToString();
		return result;
	}
}
}
