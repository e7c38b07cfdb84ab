/*
 * Holds the GroupSummary objects matched by a random-groups query, plus the status from the base
 * class.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	public class GetRandomGroupsResponse : AbstractTelbetoResponseMessage
{
	public GetRandomGroupsResponse() {
	}

    /**a list of matching GroupSummary objects*/
    public System.Collections.Generic.List<GroupSummary> groups
    {
        get;
        set;
    }

	public override string ToString() {
		string strGroupSummaries = string.Empty;
		// A null list prints nothing under the label; otherwise each summary gets its own line.
		if(null != groups) {
		  foreach(GroupSummary group in groups) {
		     strGroupSummaries += group + "\n";
		  }
		}
		string result = "GetRandomGroupsResponse: " + 
		    "\n  groups: " + 
		    "\n" + strGroupSummaries +
		    "\n  " + this.StatusToString();
		return result;
	}
}
}
