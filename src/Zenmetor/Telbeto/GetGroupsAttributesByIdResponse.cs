/*
 * Holds the reply to a groups-by-id attribute request: one GroupAttributes entry per group, plus
 * the status text from StatusToString in the base class.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	public class GetGroupsAttributesByIdResponse : AbstractTelbetoResponseMessage
{
	public GetGroupsAttributesByIdResponse() {
	}
    
    /**a list of GroupAttributes objects, representing the requested 
     *  attribues for the requested groups*/
    public System.Collections.Generic.List<GroupAttributes> groupsAndAttributes
    {
        get;
        set;
    }

	public override string ToString() {
		string strGroups = string.Empty;
		// Each entry's own text is followed by a newline, and a null list leaves the section
		// empty.
		if(null != groupsAndAttributes) {
		  foreach(GroupAttributes groupAndAttrs in groupsAndAttributes) {
		     strGroups += groupAndAttrs + "\n";
		  }
		}
		string result = "GetGroupsAttributesByIdResponse: " + 
		    "\n  groupsAndAttributes: " + 
		    "\n" + strGroups +
		    "\n  " + this.StatusToString();
		return result;
	}
}
}
