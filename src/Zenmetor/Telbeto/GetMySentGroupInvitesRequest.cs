/*
 * Asks for sent group invites of one group type. The shorter constructor sets the inherited
 * passthrough to null, and ToString prints the group type and passthrough on labelled lines.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto 
{
    public class GetMySentGroupInvitesRequest: AbstractTelbetoMessage
{
    public GetMySentGroupInvitesRequest(string groupType) { 
      this.groupType = groupType;
         passthrough = null;
    }   

    public GetMySentGroupInvitesRequest(string groupType, string passthrough) { 
      this.groupType = groupType;
         this.passthrough = passthrough;
    }   

    public string groupType
    {
        get;
        set;
    }
    public override string ToString() {
        string result = "GetMySentGroupInvitesRequest: " + 
            "\n  groupType: " + groupType +
            "\n  passthrough: " + passthrough;
        return result;
    }
}
}
