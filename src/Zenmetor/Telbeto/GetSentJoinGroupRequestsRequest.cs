/*
 * Asks for sent join-group requests of one group type. The one-argument constructor sets the
 * inherited passthrough to null, the two-argument one stores the value given, and ToString prints
 * both fields.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto 
{
    public class GetSentJoinGroupRequestsRequest: AbstractTelbetoMessage
{
    public GetSentJoinGroupRequestsRequest(string groupType) { 
      this.groupType = groupType;
         passthrough = null;
    }   

    public GetSentJoinGroupRequestsRequest(string groupType, string passthrough) { 
      this.groupType = groupType;
         this.passthrough = passthrough;
    }   

    public string groupType
    {
        get;
        set;
    }

	public override string ToString() {
		string result = "GetSentJoinGroupRequestsRequest: " + 
		    "\n  groupType: " + groupType +
		    "\n  passthrough: " + passthrough;

		return result;
	}
}
}
