/*
 * Asks for the metadata of groups given as GroupDescriptor objects. The shorter constructor sets
 * the inherited passthrough to null, and the longer one stores the value passed. ToString lists
 * one descriptor per line.
 */
namespace zenmetor.Telbeto
{
	public class GetGroupsMetaDataRequest : AbstractTelbetoMessage
{
	public GetGroupsMetaDataRequest(System.Collections.Generic.List<GroupDescriptor> groups) {
	  this.groups = groups;
        passthrough = null;
	}

	public GetGroupsMetaDataRequest(System.Collections.Generic.List<GroupDescriptor> groups, string passthrough) {
	  this.groups = groups;
        this.passthrough = passthrough;
	}

    /**a list of GroupDescriptor objects of the groups whose metadata we want to retrieve*/
    public System.Collections.Generic.List<GroupDescriptor> groups
    {
        get;
        set;
    }

	public override string ToString() {
	  string strGroups = string.Empty;
	  // Skipped when the list is null, which leaves the groups section empty.
	  if(null != groups)
	  {
	  foreach(GroupDescriptor group in groups) {
	        strGroups += group + "\n";
	  }
	  }
		string result = "GetGroupsMetaDataRequest: " + 
		    "\n  groups: " +
		    "\n" + strGroups +
		    "\n  passthrough: " + passthrough;

		return result;
	} 
}
}
