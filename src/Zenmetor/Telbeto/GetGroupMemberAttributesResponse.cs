using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Reply carrying member attributes for one group.
	/// </summary>
	public class GetGroupMemberAttributesResponse : AbstractTelbetoResponseMessage
{
	public GetGroupMemberAttributesResponse() {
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
    
    /**a list of PlayerAndAttributes objects, representing the group 
     *  membership and the requested attribues*/
    public System.Collections.Generic.List<PlayerAndAttributes> attributes
    {
        get;
        set;
    }

	public override string ToString() {
		string strAttributes = string.Empty;
		// Null-guarded, so logging a reply without attributes prints an empty section instead of
		// throwing.
		if(null != attributes) {
		  foreach(PlayerAndAttributes playerAndAttr in attributes) {
		     strAttributes += playerAndAttr + "\n";
		  }
		}
		string result = "GetGroupMemberAttributesResponse: " + 
		    "\n  groupName: " + groupName + 
		    "\n  groupType: " + groupType + 
		    "\n  attributes: " + 
		    "\n" + strAttributes +
		    "\n  " + this.StatusToString();
		return result;
	}
}
}
