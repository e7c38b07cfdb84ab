/*
 * Asks for the caller's own attribute values in one group, so unlike the per-player request it
 * carries no list of player ids. Values come from either constructor, with or without passthrough,
 * or from setters after the empty constructor. ToString prints the attribute names
 * space-separated.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto 
{
	public class GetMyGroupMemberAttributesRequest: AbstractTelbetoMessage
{
	public GetMyGroupMemberAttributesRequest(string groupName, string groupType, System.Collections.Generic.List<string> attributeNames) { 
	  this.groupName = groupName;
         this.groupType = groupType;
	  this.attributeNames = attributeNames;
         passthrough = null;
	}	

	public GetMyGroupMemberAttributesRequest(string groupName, string groupType, System.Collections.Generic.List<string> attributeNames, string passthrough) { 
	  this.groupName = groupName;
         this.groupType = groupType;
	  this.attributeNames = attributeNames;
         this.passthrough = passthrough;
	}	

	/// <summary>
	/// Leaves the group name, group type and attribute names null until they are set.
	/// </summary>
	public GetMyGroupMemberAttributesRequest() {
	}

    /**the name of the containing group*/
    public string groupName
    {
        get;
        set;
    }

    /**the type of group that the specified group belongs to*/
    public string groupType
    {
        get;
        set;
    }

    /**a list of attribute names whose values we desire to retrieve */
    public System.Collections.Generic.List<string> attributeNames
    {
        get;
        set;
    }

	public override string ToString() {
	  string strAttributeNames = string.Empty;
	  // A null list prints as an empty value, while ["rank","score"] prints as "rank score " with
	  // a trailing space.
	  if(null != attributeNames) {
	    foreach(string name in attributeNames) {
	      strAttributeNames += name + " ";
	    }
	  }
		string result = "GetMyGroupMemberAttributesRequest: " + 
		    "\n  groupName: "+ groupName + 
		    "\n  groupType: " + groupType + 
		    "\n  attributeNames: " + strAttributeNames +
		    "\n  passthrough: " + passthrough;

		return result;
	}
}
}
