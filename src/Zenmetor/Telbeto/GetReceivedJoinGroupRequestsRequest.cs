/*
 * Asks for received join-group requests of one group type. The one-argument constructor sets
 * passthrough, kept in the base message, to null, and ToString prints it after the group type.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto 
{
    public class GetReceivedJoinGroupRequestsRequest: AbstractTelbetoMessage
{
    public GetReceivedJoinGroupRequestsRequest(string groupType) { 
      this.groupType = groupType;
         passthrough = null;
    }   

    public GetReceivedJoinGroupRequestsRequest(string groupType, string passthrough) { 
      this.groupType = groupType;
         this.passthrough = passthrough;
    }   

    public string groupType
    {
        get;
        set;
    }

	public override string ToString() {
		string result = "GetReceivedJoinGroupRequestsRequest: " + 
		    "\n  groupType: " + groupType +
		    "\n  passthrough: " + passthrough;

		return result;
	}
}
}
