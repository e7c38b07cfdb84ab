using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Reply for the requesting player only: one PlayerAndAttributes, not a list.
	/// </summary>
	public class GetMyGroupMemberAttributesResponse : AbstractTelbetoResponseMessage
{
	public GetMyGroupMemberAttributesResponse() {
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
    
    /**the requesting player and the requested attributes*/
    public PlayerAndAttributes attributes
    {
        get;
        set;
    }

	/// <summary>
	/// A null attributes value is concatenated as an empty string, so ToString does not throw.
	/// </summary>
	public override string ToString() {
		string result = "GetMyGroupMemberAttributesResponse: " + 
		    "\n  groupName: " + groupName + 
		    "\n  groupType: " + groupType + 
		    "\n  attributes: " +
		    "\n" + attributes + 
		    "\n  " + this.StatusToString();
		return result;
	}
}
}
