/*
 * Holds the reply as a list of ReceivedGroupInvite objects, followed in ToString by the status
 * text from StatusToString.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	public class GetMyReceivedGroupInvitesResponse : AbstractTelbetoResponseMessage
{
	public GetMyReceivedGroupInvitesResponse() {
	}

    /**the requested list of ReceivedGroupInvite objects*/
    public System.Collections.Generic.List<ReceivedGroupInvite> receivedGroupInvites
    {
        get;
        set;
    }

	public override string ToString() {
		string strReceivedGroupInvites = string.Empty;
		// Each invite's text ends with a newline. A null list leaves only the label, an empty line
		// and the status.
		if(null != receivedGroupInvites) {
		  foreach(ReceivedGroupInvite rcvdGroupInvite in receivedGroupInvites) {
		     strReceivedGroupInvites += rcvdGroupInvite + "\n";
		  }
		}
		string result = "GetMyReceivedGroupInvitesResponse: " + 
		    "\n  receivedGroupInvites: " + 
		    "\n" + strReceivedGroupInvites +
		    "\n  " + this.StatusToString();
		return result;
	}
}
}
