using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Status reply; isGroupOpen defaults to false when never set.
	/// </summary>
	public class GetGroupStatusResponse : AbstractTelbetoResponseMessage
{
	public GetGroupStatusResponse() {
	}

    /**the name of the group that is being checked for status*/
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
    
    /**whether or not the group is open to receiving new members*/
    public bool isGroupOpen
    {
        get;
        set;
    }

	/// <summary>
	/// The bool prints as "True" or "False".
	/// </summary>
	public override string ToString() {
		string result = "GetGroupStatusResponse: " + 
		    "\n  groupName: " + groupName + 
		    "\n  groupType: " + groupType + 
		    "\n  isGroupOpen: " + isGroupOpen + 
		    "\n  " + this.StatusToString();
		return result;
	}
}
}
