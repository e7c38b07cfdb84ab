/*
 * Asks for attributes of groups described by GroupDescriptor objects, with an optional passthrough
 * kept in the base message. ToString prints each descriptor on its own line.
 */
namespace zenmetor.Telbeto
{
	public class GetGroupsAttributesRequest : AbstractTelbetoMessage
{
	public GetGroupsAttributesRequest(System.Collections.Generic.List<GroupDescriptor> groups) { 
	    this.groups = groups;
           passthrough = null;
	}

	public GetGroupsAttributesRequest(System.Collections.Generic.List<GroupDescriptor> groups, string passthrough) { 
	    this.groups = groups;
           this.passthrough = passthrough;
	}

    /**a list of GroupDescriptor objects whose attributes we want to retrieve*/
    public System.Collections.Generic.List<GroupDescriptor> groups
    {
        get;
        set;
    }

	public override string ToString() {
	  string strGroups = string.Empty;
	  // A null list prints nothing between the groups label and the passthrough line. Each
	  // descriptor adds its own text and a newline.
	  if(null != groups) {
		foreach(GroupDescriptor group in groups) {
	        strGroups += group + "\n";
	     }
	  }
		string result = "GetGroupsAttributesRequest: " + 
		    "\n  groups: " + 
		    "\n" + strGroups + 
          	    "\n  passthrough: " + passthrough;

		return result;
	}
}
}
