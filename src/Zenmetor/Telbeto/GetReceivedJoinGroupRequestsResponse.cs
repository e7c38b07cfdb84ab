/*
 * Holds received join-group requests as ReceivedJoinGroupRequest objects, together with the
 * response status.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	public class GetReceivedJoinGroupRequestsResponse : AbstractTelbetoResponseMessage
{
	public GetReceivedJoinGroupRequestsResponse() {
	}

    /**the list of received requests*/
    public System.Collections.Generic.List<ReceivedJoinGroupRequest> requests
    {
        get;
        set;
    }

	public override string ToString() {
		string strRequests = string.Empty;
		// A null list leaves an empty section. Otherwise each request is printed followed by a
		// newline, and the status line comes last.
		if(null != requests) {
		  foreach(ReceivedJoinGroupRequest request in requests) {
		     strRequests += request + "\n";
		  }
		}
		string result = "GetReceivedJoinGroupRequestsResponse: " + 
		    "\n  requests: " + 
		    "\n" + strRequests +
		    "\n  " + this.StatusToString();
		return result;
	}
}
}
