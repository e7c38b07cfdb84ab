/*
 * Holds the reply as a list of SentGroupInvite objects, plus the status from the
 * AbstractTelbetoResponseMessage base.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	public class GetMySentGroupInvitesResponse : AbstractTelbetoResponseMessage
{
	public GetMySentGroupInvitesResponse() {
	}

    /**the requested list of SentGroupInvite objects*/
    public System.Collections.Generic.List<SentGroupInvite> sentGroupInvites
    {
        get;
        set;
    }


	public override string ToString() {
		string strSentGroupInvites = string.Empty;
		// A null list prints an empty section, and each invite adds its own text and a newline.
		if(null != sentGroupInvites) {
		  foreach(SentGroupInvite sentGroupInvite in sentGroupInvites) {
		     strSentGroupInvites += sentGroupInvite + "\n";
		  }
		}
		string result = "GetMySentGroupInvitesResponse: " + 
		    "\n  sentGroupInvites: " + 
		    "\n" + strSentGroupInvites +
		    "\n  " + this.StatusToString();

		return result;
	}
}
}
