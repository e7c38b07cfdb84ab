/*
 * Asks for the caller's groups of one group type. The one-argument constructor sets passthrough to
 * null, the two-argument one stores the value given, and ToString prints both fields.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto 
{
	public class GetMyGroupsRequest: AbstractTelbetoMessage
{
	public GetMyGroupsRequest(string groupType) { 
	  this.groupType = groupType;
        passthrough = null;
	}	

	public GetMyGroupsRequest(string groupType, string passthrough) { 
	  this.groupType = groupType;
        this.passthrough = passthrough;
	}	

    /**a string identifying the type of group that being requested*/
    public string groupType
    {
        get;
        set;
    }

	public override string ToString() {
		string result = "GetMyGroupsRequest: " + 
		    "\n  groupType: "+ groupType + 
		    "\n  passthrough: " + passthrough;

		return result;
	}
}
}
