namespace zenmetor.Telbeto
{
	/// <summary>
	/// Asks whether a group is open; there is no parameterless constructor here, so callers must
	/// supply name and type.
	/// </summary>
	public class GetGroupStatusRequest : AbstractTelbetoMessage
{
	public GetGroupStatusRequest(string groupName, string groupType) {  
	  this.groupName = groupName;
            this.groupType = groupType;
            // Two-argument form sends no passthrough.
            passthrough = null;
	}

	public GetGroupStatusRequest(string groupName, string groupType, string passthrough) {  
	  this.groupName = groupName;
            this.groupType = groupType;
          this.passthrough = passthrough;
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
    
	public override string ToString() {
		string result = "GetGroupStatusRequest: " + 
		    "\n  groupName: " + groupName + 
		    "\n  groupType: " + groupType +
		    "\n  passthrough: " + passthrough;

		return result;
	}
}
}
