/*
 * Holds one GroupMetaData entry per requested group, and the response status reached through
 * StatusToString from the base class.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	public class GetGroupsMetaDataResponse : AbstractTelbetoResponseMessage
{
	public GetGroupsMetaDataResponse() {
	}

    /**a list of GroupMetaData objects for the requested groups*/
    public System.Collections.Generic.List<GroupMetaData> groups
    {
        get;
        set;
    }

	public override string ToString() {
		string strGroups = string.Empty;
		// A null list gives an empty section, and entries are separated by newlines.
		if(null != groups) {
		  foreach(GroupMetaData group in groups) {
		     strGroups += group + "\n";
		  }
		}
		string result = "GetGroupsMetaDataResponse: "+
		    "\n  groups: " + 
		    "\n" + strGroups +
		    "\n  " + this.StatusToString();
		return result;
	}
}
}
