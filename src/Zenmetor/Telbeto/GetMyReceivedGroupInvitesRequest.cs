/*
 * Asks for received group invites of one group type, with an optional passthrough held in the base
 * message. The shorter constructor sets that passthrough to null, and ToString prints both fields.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto {
	public class GetMyReceivedGroupInvitesRequest : AbstractTelbetoMessage
{
    public GetMyReceivedGroupInvitesRequest(string groupType) {
      this.groupType = groupType;
         passthrough = null;
    }

    public GetMyReceivedGroupInvitesRequest(string groupType, string passthrough) {
      this.groupType = groupType;
         this.passthrough = passthrough;
    }

    public string groupType
    {
        get;
        set;
    }

	public override string ToString() {
		string result = "GetMyReceivedGroupInvitesRequest: " + 
		    "\n  groupType: " + groupType +
		    "\n  passthrough: " + passthrough;

		return result;
	}
}
}
