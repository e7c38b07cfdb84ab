/*
 * Holds the reply as a list of GroupSummary objects, plus the status from the base class.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	public class GetMyGroupsResponse : AbstractTelbetoResponseMessage
{
	public GetMyGroupsResponse() {
	}

    /**the requested list of GroupSummary objects*/
    public System.Collections.Generic.List<GroupSummary> groups
    {
        get;
        set;
    }

	public override string ToString() {
		string strGroups = string.Empty;
		// A null list leaves the groups section empty; otherwise each summary gets its own line.
		if(null != groups) {
	        foreach(GroupSummary group in groups) {
		     strGroups += group + "\n";
		  }
		}
		string result = "GetMyGroupsResponse: " + 
		    "\n  groups: " + 
		    "\n" + strGroups +
		    "\n  " + this.StatusToString();
		return result;
	}
}
}
